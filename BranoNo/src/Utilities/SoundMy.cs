/*
 * Loads four beep sounds into one shared SoundPool, keeping their sound ids in smGlobal for later
 * playback.
 */
using Android.Content;
using Android.Media;

namespace BranoNo.Utilities
{
	public class SoundMy
	{
		public static SoundPool soundPoolGlobal;
		public static int[] smGlobal;

		public static void SoundInit(Context context)
		{
			//w globalu tworzę sound_pool
			soundPoolGlobal = new SoundPool(4, Android.Media.Stream.Music, 0);
			smGlobal = new int[4];
			// Loading runs asynchronously, so playing an id right after init may stay silent until
			// its load finishes.
			smGlobal[0] = soundPoolGlobal.Load(context, Resource.Raw.beep0, 1);
			smGlobal[1] = soundPoolGlobal.Load(context, Resource.Raw.beep1, 1);
			smGlobal[2] = soundPoolGlobal.Load(context, Resource.Raw.beep2, 1);
			smGlobal[3] = soundPoolGlobal.Load(context, Resource.Raw.beep3, 1);
		}
	}
}
