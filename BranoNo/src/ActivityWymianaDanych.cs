/*
 * Runs a file-based database exchange with a PC through the device's Download folder. On creation
 * it copies the app's working database there, writes StatusPC.txt, and starts a one-second timer.
 * Each tick checks the numbered StatusPC files and shows the stage that matches the
 * highest-numbered one. When the user confirms with the button, the activity imports the database
 * back only if StatusPC5.txt is present. It then deletes every status file and the exchanged copy
 * before closing. All paths are built from the fields below, so the export, polling and import
 * steps must agree on folder and file names.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Media;

namespace BranoNo
{
    [Activity(Label = "Wymiana danych z PC", Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]

    public class ActivityWymianaDanych : Activity
    {
        /// <summary>
        /// Subfolder of path_dysk used by both sides of the exchange; every status and database
        /// path is built from it.
        /// </summary>
        string folder_wymiany = "Download";
        /// <summary>
        /// The app's live database inside its private data directory; it is exported on start and
        /// overwritten on a successful import.
        /// </summary>
        string path_baza_work = "/data/data/" + BranoNo.Configuration.ParametryGlobal.PackageName + "/databases/BranoNoDatabase3.5v4.db";
        string path_dysk = "/storage/emulated/0/";
        /// <summary>
        /// File name of the database copy in the exchange folder; it matches the working file's
        /// name.
        /// </summary>
        string path_plik_bazy = "BranoNoDatabase3.5v4.db";
        /// <summary>
        /// Status file written on export; it resolves to the same path as path_0, so the first
        /// polled stage is the device's own marker.
        /// </summary>
        string path_plik_status = "StatusPC.txt";

        Button btnBack, btnPrzerwij;
        TextView txtKomentarz;
        TextView _lblHeader, _lblTextViewNo;

        /// <summary>
        /// Status file that marks the final stage; it also gates the import in KopiujZDownload.
        /// </summary>
        string path_5 = "";
        System.Timers.Timer t;
        /// <summary>
        /// Set while StanPokaz runs, so a tick that arrives during a slow pass skips instead of
        /// overlapping.
        /// </summary>
        bool t_busy;
        /// <summary>
        /// Status files StatusPC.txt to StatusPC4.txt in the exchange folder; they are filled by
        /// LoadParameters.
        /// </summary>
        string path_0, path_1, path_2, path_3, path_4;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.MainActivityWymianaDanych);
            SetUpActivityElements();
            // The button is the way out of the activity, because OnBackPressed only shows a toast.
            btnPrzerwij.Click += delegate { Zakoncz(); };

            // The first tick fires 1000 ms after Start, after LoadParameters has filled the status
            // paths later in this method.
            Timer1Create(1000);
            LoadParameters();
            // Runs on the UI thread during creation, so its error dialog can be shown directly.
            KopiujDoDownload();
        }
        private void SetUpActivityElements()
        {
            btnPrzerwij = FindViewById<Button>(Resource.Id.btnPrzerwij);
            txtKomentarz = FindViewById<TextView>(Resource.Id.txtKomentarz);
            _lblHeader = FindViewById<TextView>(Resource.Id.textViewTytul);
            _lblTextViewNo = FindViewById<TextView>(Resource.Id.textViewNr);

            btnPrzerwij.Text = this.GetString(Resource.String.btnPrzerwij);
            _lblHeader.Text = this.GetString(Resource.String.activity_wymiana_danych_txt_Header) + " - " + this.GetString(Resource.String.activity_wymiana_danych_txt_WymianaDanychPC);
            // The inventory-number label keeps only its caption here.
            _lblTextViewNo.Text = this.GetString(Resource.String.activity_wymiana_danych_txt_NrInwentaryzacji); // numer inw -pusty
            txtKomentarz.Text = this.GetString(Resource.String.activity_wymiana_danych_txt_PoczekajAZakoncz);
        }

        private void LoadParameters()
        {
            // Absolute paths of the six status files, numbered 0 to 5; StanPokaz treats a higher
            // number as a later stage.
            path_0 = path_dysk + folder_wymiany + "/" + "StatusPC.txt";
            path_1 = path_dysk + folder_wymiany + "/" + "StatusPC1.txt";
            path_2 = path_dysk + folder_wymiany + "/" + "StatusPC2.txt";
            path_3 = path_dysk + folder_wymiany + "/" + "StatusPC3.txt";
            path_4 = path_dysk + folder_wymiany + "/" + "StatusPC4.txt";
            path_5 = path_dysk + folder_wymiany + "/" + "StatusPC5.txt";
        }

        private void Timer1Create(Int32 timer_time)
        {
            t = new System.Timers.Timer();
            t.Interval = timer_time;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so StanPokaz has to
            // route view changes through RunOnUiThread.
            t.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);
            t.Start();
        }

        protected void t_Elapsed(System.Object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!t_busy)
            {
                StanPokaz();
            }
        }

        /// <summary>
        /// Deletes a file if it exists and rescans that path on the UI thread, so the media index
        /// reflects the removal; a missing file is a no-op.
        /// </summary>
        void UsunPlik(string file)
        {
            if (File.Exists(file))
            {
                File.Delete(file);
                RunOnUiThread(() =>
                {
                    MediaScannerConnection.ScanFile(this, new string[] { file }, null, null);
                });
            }
        }

        private void StanPokaz()
        {
            // Picks the highest-numbered status file present and shows the matching stage. Files
            // with lower numbers are deleted, so a stale earlier marker cannot win on a later
            // tick. Example: with StatusPC2 and StatusPC4 present, the path_4 branch runs,
            // disables the button, shows OczekujNaPC and deletes StatusPC3, StatusPC2 and
            // StatusPC1.
            t_busy = true;
            string NowyKomentarz = "";
            DateTime now = DateTime.Now.ToLocalTime();
            // Timestamp shown above every message, so the user can see that polling is still
            // alive.
            NowyKomentarz = now.ToString("yyyy-MM-dd HH:mm:ss") + "\n\n";

            // Final stage: the button becomes an OK that enables confirmation, and its click
            // imports the database.
            if (File.Exists(path_5))
            {
                RunOnUiThread(() => { btnPrzerwij.Enabled = true; });
                RunOnUiThread(() => { btnPrzerwij.Text = this.GetString(Resource.String.activity_wymiana_danych_txt_OK); });
                RunOnUiThread(() => { txtKomentarz.Text = NowyKomentarz + this.GetString(Resource.String.activity_wymiana_danych_txt_DaneWyslaneDoPC); });
                UsunPlik(path_4);
                UsunPlik(path_3);
                UsunPlik(path_2);
                UsunPlik(path_1);
            }
            else
            {
                // Stage 4 is the only stage that disables the button, so Zakoncz ignores clicks
                // until StatusPC5 or no higher marker replaces it.
                if (File.Exists(path_4))
                {
                    RunOnUiThread(() => { btnPrzerwij.Enabled = false; });
                    RunOnUiThread(() => { btnPrzerwij.Text = this.GetString(Resource.String.btnPrzerwij); });
                    RunOnUiThread(() => { txtKomentarz.Text = NowyKomentarz + this.GetString(Resource.String.activity_wymiana_danych_txt_OczekujNaPC); });
                    UsunPlik(path_3);
                    UsunPlik(path_2);
                    UsunPlik(path_1);
                }
                else
                {
                    if (File.Exists(path_3))
                    {
                        RunOnUiThread(() => { btnPrzerwij.Enabled = true; });
                        RunOnUiThread(() => { btnPrzerwij.Text = this.GetString(Resource.String.btnPrzerwij); });
                        // Stage 3 shows the ZakonczonoBleden message but keeps the button active,
                        // so the user can still leave without importing.
                        RunOnUiThread(() => { txtKomentarz.Text = NowyKomentarz + this.GetString(Resource.String.activity_wymiana_danych_txt_ZakonczonoBleden); });
                        UsunPlik(path_2);
                        UsunPlik(path_1);
                    }
                    else
                    {
                        if (File.Exists(path_2))
                        {
                            RunOnUiThread(() => { btnPrzerwij.Enabled = true; });
                            RunOnUiThread(() => { btnPrzerwij.Text = this.GetString(Resource.String.btnPrzerwij); });
                            RunOnUiThread(() => { txtKomentarz.Text = NowyKomentarz + this.GetString(Resource.String.activity_wymiana_danych_txt_DaneWyslaneDoPC); });
                            UsunPlik(path_1);
                        }
                        else
                        {
                            if (File.Exists(path_1))
                            {
                                RunOnUiThread(() => { btnPrzerwij.Enabled = true; });
                                RunOnUiThread(() => { btnPrzerwij.Text = this.GetString(Resource.String.btnPrzerwij); });
                                RunOnUiThread(() => { txtKomentarz.Text = NowyKomentarz + this.GetString(Resource.String.activity_wymiana_danych_txt_OczekujPowitanieZPC); });
                            }
                            else
                            {
                                // Only the device's own marker exists, so the export has finished
                                // and no PC file has arrived yet. With no status file at all,
                                // nothing changes on screen.
                                if (File.Exists(path_0))
                                {
                                    RunOnUiThread(() => { btnPrzerwij.Enabled = true; });
                                    RunOnUiThread(() => { btnPrzerwij.Text = this.GetString(Resource.String.btnPrzerwij); });
                                    RunOnUiThread(() => { txtKomentarz.Text = NowyKomentarz + this.GetString(Resource.String.activity_wymiana_danych_txt_PoczekajAZakoncz); });
                                }
                            }
                        }
                    }
                }
            }
            // Cleared after every branch, including when no file matched, so the next tick can
            // run.
            t_busy = false;
        }

        //Back button override to prevent backing out the activity
        public override void OnBackPressed()
        {
            // Not calling the base method keeps the activity open when Back is pressed.
            Toast.MakeText(this, this.GetString(Resource.String.activity_wymiana_danych_txt_ZakonczDialog), ToastLength.Long).Show();
        }

        public void Zakoncz()
        {
            // A disabled button means stage 4 is showing, so clicks are ignored until the PC moves
            // on.
            if (btnPrzerwij.Enabled == true)
            {
                // Stopped before the cleanup, so a tick cannot run StanPokaz while the status
                // files are being deleted. It is not restarted when the import fails, because the
                // error dialog then finishes the activity.
                t.Stop();
                if (KopiujZDownload())
                    Finish();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Keeps further ticks from updating views of a destroyed activity.
            t.Stop();
        }

        /// <summary>
        /// Imports the PC's database when both the copy and StatusPC5.txt exist, then deletes all
        /// exchange files. It returns true unless an exception occurred. The missing-files case
        /// only shows a toast and still returns true, so the activity closes without touching the
        /// working database.
        /// </summary>
        bool KopiujZDownload()
        {
            string msg = "";
            string msg_wynik = "";

            string path_baza_wymiana = path_dysk + folder_wymiany + "/" + path_plik_bazy;
            string path_baza_status = path_dysk + folder_wymiany + "/" + path_plik_status;
            string path_status_pc = path_dysk + folder_wymiany;

            try
            {
                if (!System.IO.Directory.Exists(path_status_pc))
                {
                    System.IO.Directory.CreateDirectory(path_status_pc);
                }
                MediaScannerConnection.ScanFile(this, new String[] { path_status_pc }, null, null);
                
                // Both conditions are needed. A database copy without StatusPC5 is deleted below
                // rather than imported.
                if (File.Exists(path_baza_wymiana) && File.Exists(path_5))
                {
                    msg_wynik = this.GetString(Resource.String.activity_wymiana_danych_msg_PrzekopiowanieBazyZPC);

                    // Overwrites the live database in place with the PC's copy.
                    File.Copy(path_baza_wymiana, path_baza_work, true);

                    File.Delete(path_baza_wymiana);
                    MediaScannerConnection.ScanFile(this, new String[] { path_baza_wymiana }, null, null);

                    if (msg_wynik != "")
                    {
                        Toast.MakeText(this.ApplicationContext, msg_wynik, ToastLength.Long).Show();
                    }                        
                }
                else
                {
                    msg_wynik = this.GetString(Resource.String.activity_wymiana_danych_msg_BrakPlikowPoWymianie);

                    if (msg_wynik != "")
                    {
                        Toast.MakeText(this.ApplicationContext, msg_wynik, ToastLength.Long).Show();
                    }
                }

                // Cleanup runs on both branches, so the next exchange starts with no leftover
                // status markers.
                if (File.Exists(path_0))
                {
                    File.Delete(path_0);
                    MediaScannerConnection.ScanFile(this, new String[] { path_0 }, null, null);
                }
                if (File.Exists(path_1))
                {
                    File.Delete(path_1);
                    MediaScannerConnection.ScanFile(this, new String[] { path_1 }, null, null);
                }
                if (File.Exists(path_2))
                {
                    File.Delete(path_2);
                    MediaScannerConnection.ScanFile(this, new String[] { path_2 }, null, null);
                }
                if (File.Exists(path_3))
                {
                    File.Delete(path_3);
                    MediaScannerConnection.ScanFile(this, new String[] { path_3 }, null, null);
                }
                if (File.Exists(path_4))
                {
                    File.Delete(path_4);
                    MediaScannerConnection.ScanFile(this, new String[] { path_4 }, null, null);
                }
                if (File.Exists(path_5))
                {
                    File.Delete(path_5);
                    MediaScannerConnection.ScanFile(this, new String[] { path_5 }, null, null);
                }
                // Covers the branch that did not import, where the copy is still present.
                if (File.Exists(path_baza_wymiana))
                {
                    File.Delete(path_baza_wymiana);
                    RunOnUiThread(() =>
                    {
                        MediaScannerConnection.ScanFile(this, new String[] { path_baza_wymiana }, null, null);
                    });
                }

                MediaScannerConnection.ScanFile(this, new String[] { path_status_pc }, null, null);
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }

            if (msg != "")
            {
                // The dialog cannot be cancelled, and its OK finishes the activity even though the
                // import failed.
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle(this.GetString(Resource.String.activity_wymiana_danych_txt_Header));
                alert.SetMessage(msg);
                alert.SetCancelable(false);
                alert.SetPositiveButton(this.GetString(Resource.String.save_butt_ok), (sender, args) => {
                    Finish();
                });
                Dialog dialog = alert.Create();
                dialog.Show();
            }
            return msg == "";
        }

        /// <summary>
        /// Exports the working database to the exchange folder and writes the status file that the
        /// PC side reads. If the working database is missing or an exception occurs, it shows an
        /// alert, and the activity stays open and keeps polling.
        /// </summary>
        void KopiujDoDownload()
        {
            string msg = "";
            string msg_wynik = "";

            string path_baza_wymiana = path_dysk + folder_wymiany + "/" + path_plik_bazy;
            string path_baza_status = path_dysk + folder_wymiany + "/" + path_plik_status;
            string path_status_pc = path_dysk + folder_wymiany ;

            try
            {
                if (!System.IO.Directory.Exists(path_status_pc))
                {
                    System.IO.Directory.CreateDirectory(path_status_pc);
                }
                MediaScannerConnection.ScanFile(this, new String[] { path_status_pc }, null, null);

                if (File.Exists(path_baza_work))
                {
                    msg_wynik = this.GetString(Resource.String.activity_wymiana_danych_txt_Header) + " -> PC (" + this.GetString(Resource.String.activity_wymiana_danych_msg_PrzekopiowanieBazyNaPC) + ")";

                    // Overwrites any copy left from an earlier exchange.
                    File.Copy(path_baza_work, path_baza_wymiana, true);
                    RunOnUiThread(() =>
                    {
                        MediaScannerConnection.ScanFile(this, new String[] { path_baza_wymiana }, null, null);
                    });                    
                    // Written after the database copy, so the status file appears only once the
                    // copy is complete; it becomes path_0 for StanPokaz.
                    File.WriteAllText(path_baza_status, this.GetString(Resource.String.activity_wymiana_danych_txt_StatusDlaPC));
                    RunOnUiThread(() =>
                    {
                        MediaScannerConnection.ScanFile(this, new String[] { path_baza_status }, null, null);
                    });
                }
                else
                {
                    msg = this.GetString(Resource.String.activity_wymiana_danych_msg_BrakPlikuBazyWroboczejNaCzytniku);
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }

            if (msg != "")
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle(this.GetString(Resource.String.activity_wymiana_danych_txt_Header));
                alert.SetMessage(msg);
                alert.SetCancelable(false);
                // Closing the dialog only dismisses it; the activity and timer continue.
                alert.SetPositiveButton(this.GetString(Resource.String.alert_butt_ok), (sender, args) => {
                    return;
                });
                Dialog dialog = alert.Create();
                dialog.Show();
            }
        }
    }
}
