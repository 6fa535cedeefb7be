/*
 * Shows or hides the soft keyboard for a view through the system input method service.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

namespace BranoNo.Utilities
{
	public class Keyboard
	{
		public static void ShowKeyboard(View pView, Application app)
		{
			// Focus comes first so the keyboard attaches to this view.
			pView.RequestFocus();
			InputMethodManager imm = app.GetSystemService(Context.InputMethodService) as InputMethodManager;
			imm.ShowSoftInput(pView, ShowFlags.Forced);
			imm.ToggleSoftInput(ShowFlags.Forced,
								HideSoftInputFlags.ImplicitOnly);
		}
		public static void HideKeyboard(View pView, Application app)
		{
			InputMethodManager imm = app.GetSystemService(Context.InputMethodService) as InputMethodManager;
			// Hiding works through the view's window token, so the view must be attached to a
			// window.
			imm.HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
		}


	}
}
