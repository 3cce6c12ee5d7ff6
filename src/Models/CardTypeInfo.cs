/*
 * Card type entry with no members beyond BaseInfo; one-off top-ups default to one.
 */
namespace ZalroVel.Models
{
    public class CardTypeInfo : BaseInfo
    { }
}
