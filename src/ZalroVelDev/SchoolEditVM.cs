/*
 * Declares an empty class with only a parameterless constructor.
 */
using XLabs;
using ZalroVel;
using ZalroVel.Controls;
using Xamarin.Forms;
using ZalroVel.Models;
using ZalroVel.Services;
using Acr.UserDialogs;

namespace ZalroVelDev
{
	public class SchoolEditVM
	{
		public SchoolEditVM ()
		{
		}
	}
}
