/*
 * Account a transfer goes to; TransferItem validation requires its ToAccount be non-null.
 */
namespace ZalroVel.Models
{
    public class TransferAccountInfo : BaseInfo
    { }
}
