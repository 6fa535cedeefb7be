/*
 * Shows modal alert dialogs titled with the app name, optionally playing the first SoundMy beep.
 * The first three methods set IsShow after showing and clear it when OK is pressed, so callers can
 * tell whether such a dialog is still open. The "more" variants add a button that opens a second
 * dialog with longer text, and the action variants pass OK clicks to a caller's handler.
 * SoundMy.SoundInit must run before any call with sound on, since the static pool and ids it fills
 * are used here.
 */
using Android.App;
using Android.Content;
using System.Runtime.CompilerServices;

namespace BranoNo.Utilities
{
	public class Message
	{
		private Context context;
		public bool IsShow = false;

		public Message(Context ctx)
		{
			this.context = ctx;
		}

		public void ShowMessage(string komunikat, bool par_sound = true)
		{
			var alert = new AlertDialog.Builder(this.context);
			alert.SetTitle(this.context.GetString(Resource.String.app_name));
			alert.SetMessage(komunikat);
			// Not cancelable, so the dialog closes only through its buttons.
			alert.SetCancelable(false);
			alert.SetPositiveButton(this.context.GetString(Resource.String.OK), (sender, args) => { IsShow = false; });
			var okalertDialog = alert.Create();
			okalertDialog.Show();
			this.IsShow = true;
			if (par_sound == true) SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[0], 1.0f, 1.0f, 1, 0, 1.0f);
		}

		public void ShowMessageWithMore(string komunikat, string komunikat2, bool par_sound = true)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(this.context);
			alert.SetTitle(this.context.GetString(Resource.String.app_name));
			alert.SetMessage(komunikat);
			alert.SetCancelable(false);
			alert.SetPositiveButton(this.context.GetString(Resource.String.OK), (sender, args) => { IsShow = false; });
			alert.SetNeutralButton(Resource.String.message_more, (sender, args) =>
			{
				// Text of 50000 characters or more is cut to its first 49999; the nested dialog
				// always plays the sound, whatever par_sound was.
				if ((komunikat2 ?? "").Length < 50000) this.ShowMessage(komunikat2 ?? "", true);
				else this.ShowMessage(komunikat2.Substring(0, 49999) ?? "", true);
			});
			Dialog z = alert.Create();
			z.Show();
			this.IsShow = true;
			if (par_sound == true) SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[0], 1.0f, 1.0f, 1, 0, 1.0f);
		}

		public void ShowMessageWithMoreAndAction(string komunikat, string komunikat2, System.EventHandler<DialogClickEventArgs> actionAfterOk, bool par_sound = true)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(this.context);
			alert.SetTitle(this.context.GetString(Resource.String.app_name));
			alert.SetMessage(komunikat);
			alert.SetCancelable(false);
			// IsShow is cleared before the caller's action runs, so the action already sees no
			// open dialog.
			alert.SetPositiveButton(this.context.GetString(Resource.String.OK), (sender, args) => { IsShow = false; actionAfterOk.Invoke(sender, args); });
			alert.SetNeutralButton(Resource.String.message_more, (sender, args) =>
			{
				if ((komunikat2 ?? "").Length < 50000) this.ShowMessage(komunikat2 ?? "", true);
				else this.ShowMessage(komunikat2.Substring(0, 49999) ?? "", true);
			});
			Dialog z = alert.Create();
			z.Show();
			this.IsShow = true;
			if (par_sound == true) SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[0], 1.0f, 1.0f, 1, 0, 1.0f);
		}

		public void ShowMessageWithAction(string komunikat, System.EventHandler<DialogClickEventArgs> actionAfterOk, bool par_sound = true)
		{
			AlertDialog.Builder alert = new AlertDialog.Builder(this.context);
				alert.SetTitle(this.context.GetString(Resource.String.app_name));
			alert.SetMessage(komunikat);
			// Unlike the others this dialog can be cancelled, has a cancel button and never
			// touches IsShow; the handler gets OK clicks only.
			alert.SetCancelable(true);
			alert.SetPositiveButton(this.context.GetString(Resource.String.OK), actionAfterOk)
				.SetNeutralButton(this.context.GetString(Resource.String.Anuluj), delegate { alert.Dispose(); });
			Dialog z = alert.Create();
			z.Show();
			if (par_sound == true) SoundMy.soundPoolGlobal.Play(SoundMy.smGlobal[0], 1.0f, 1.0f, 1, 0, 1.0f);
		}
	}
}
