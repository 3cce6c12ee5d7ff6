/*
 * An empty view model with no members of its own.
 */
namespace ZalroVel.ViewModel
{
    public class StudentEditVM : BaseVM
    {
        public StudentEditVM()
        {

        }
    }
}
