using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using BranoNo.Services.LocalDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BranoNo
{
    // Sale labels: the shelf-label screen with the sale templates, the sale licence, and a new price or discount.
    [Activity(Label = "Wyprzedaż", LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityScanAddPrintSale : ActivityScanAddPrint
    {
        EditText txtCenaNowa, txtRabat;
        CheckBox chkNiekompletny;

        protected override bool DemoLicence => Parametry.Par0_demo1_drukowanie_wyprzedazy;
        protected override int LabelInUse { get => Parametry.Par513_LabelSaleInUse; set => Parametry.Par513_LabelSaleInUse = value; }
        protected override string LabelBaseName => Parametry.Par5139_base_par_label1_sale;
        // info_label{n}_sale is listed as info_label{n}, the number the menu reads
        protected override List<(string, string)> LabelsInBase() => labelsService.GetLabelsSaleInBase().Select(l => (l.Item1, l.Item2.Replace("_sale", ""))).ToList();
        protected override BaseAdapter NewAdapter(IList<Table_ReadCodeInfoSimple> items) => new SQLiteBaseAdapter_ReadCodeInfoSimplePrintSale(this, items);
        // label 1 is Sale, labels 2..6 are Sale2..Sale6
        protected override Parametry.EnumLabels GetEnumLabels(int i) => i >= 2 && i <= 6 ? (Parametry.EnumLabels)(i + 6) : Parametry.EnumLabels.Sale;
        protected override int GetEnumLabelsInLabelFormatName(int i) => i >= 8 && i <= 12 ? i - 6 : 1;
        // without a sale template in the database the sale label the app ships is the default
        protected override string DefaultLabel(string shelfDefault)
        {
            using (var reader = new System.IO.StreamReader(Assets.Open("info_label1_sale.prn")))
                return reader.ReadToEnd();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FindViewById(Resource.Id.layoutWyprzedaz).Visibility = ViewStates.Visible;
            txtCenaNowa = FindViewById<EditText>(Resource.Id.txtCenaNowa);
            txtRabat = FindViewById<EditText>(Resource.Id.txtRabat);
            chkNiekompletny = FindViewById<CheckBox>(Resource.Id.chkNiekompletny);
            weighterCodeIsEnabled = false; // sale labels have no weight label
        }

        // The new price gives the discount, or the discount (in %) gives the new price.
        protected override void Print(string par_zpl = "")
        {
            float? cena = listItems?.FirstOrDefault()?.CenaPC2;
            int.TryParse(txtRabat.Text, out int rabat);
            float? nowa = float.TryParse(txtCenaNowa.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float n) ? n
                : rabat > 0 ? cena * (100 - rabat) / 100 : null;
            if (rabat == 0 && nowa != null && cena > 0)
                rabat = (int)Math.Round(100 - nowa.Value * 100 / cena.Value);
            productSale = new ProductSale { CenaPC2Nowa = nowa, Rabat = rabat, ArtykulNiekompletny = chkNiekompletny.Checked ? chkNiekompletny.Text : "" };
            base.Print(par_zpl);
            txtCenaNowa.Text = "";
        }
    }
}
