/*
 * Shows and edits the settings for importing products from a CSV file: the separator character,
 * divisors for numeric columns and the column number of each field. On creation it loads the
 * settings from file through Parametry, finds a fixed set of EditText boxes, and fills each box
 * from the Parametry.ImpProdCSV property that its resource name binds it to. An edit that differs
 * from the stored value is written back to that property by reflection, and the whole setting
 * group is then saved. An emptied box is remembered, and focus is pulled back to it until it holds
 * a value again.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using BranoNo.Configuration;
using BranoNo.Services.LocalDB;
using BranoNo.Utilities;
using BranoNo.Utilities.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BranoNo
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, Label = "Parametry", Theme = "@android:style/Theme.DeviceDefault.Light.NoActionBar.Fullscreen")]
    public class ActivityParametryFileSync : Activity
    {
        private PropertyInfo[] properties_ImpProdCSV = typeof(Parametry.ImpProdCSV).GetProperties();
        #region Zmienne do layoutu
        private ImageButton btnBack;
        private ImageButton btnMenu;
        private ImageButton btn_info;
        private PropertyInfo[] properties_ProductInfo;
        List<EditText> editTexts = new List<EditText>();
        /// <summary>
        /// Holds the box the user last cleared; while it is set, focus moves elsewhere are undone.
        /// It is null when every edited box has a value.
        /// </summary>
        private EditText EditText_last_focus_empty;
        private EditText editText;

        private TableLayout tbl1;
        private TableLayout tbl1_head;
        private TableLayout tbl1_headToClick;
        private ImageView tbl1_headToClick_img_lessOrMore;

        #endregion zmienne do layoutu

        #region Zmienne

        private Message localMessage;

        #endregion Zmienne

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LanguageTools.SetLanguageFromSettings(this, Parametry.currentLanguageSymbol);

            SetContentView(Resource.Layout.activity_parameters_fileSync);

            localMessage = new Message(this);

            // Settings are read from file before the boxes are filled, so LoadParametersOnActivity
            // shows the stored values rather than defaults.
            LoadConfigurationParametersFromFile();
            SetUpActivityElements();

            btnBack.Click += (sender, e) =>
            {
                Finish();
            };

            tbl1_headToClick.Click += Tbl1_headToClick_Click;
            // Runs the toggle once at start, which flips the section's layout visibility and sets
            // the matching arrow icon.
            tbl1_headToClick.CallOnClick();
            // Text handlers are already attached here, but each assigned text equals the stored
            // value, so EditText_AfterTextChanged only clears EditText_last_focus_empty and
            // nothing is saved.
            LoadParametersOnActivity();
        }

        private void Tbl1_headToClick_Click(object sender, EventArgs e)
        {
            if (tbl1_head.Visibility == ViewStates.Visible)
            {
                tbl1_head.Visibility = ViewStates.Gone;
                tbl1.Visibility = ViewStates.Gone;
            }
            else
            {
                tbl1_head.Visibility = ViewStates.Visible;
                tbl1.Visibility = ViewStates.Visible;
            }
            // The icon follows the resulting state: greenLess while the table is shown, greenMore
            // while it is hidden.
            if (tbl1_head.Visibility == ViewStates.Visible)
            {
                tbl1_headToClick_img_lessOrMore.SetImageResource(Resource.Drawable.greenLess);
            }
            else
            {
                tbl1_headToClick_img_lessOrMore.SetImageResource(Resource.Drawable.greenMore);
            }
        }

        /// <summary>
        /// Builds one table row per ProductInfo property: name label, column-number box and divisor
        /// box.
        /// </summary>
        private void LoadImpProdMap()
        {
            properties_ProductInfo = typeof(ProductInfo).GetProperties();

            // Rows are walked in reverse and each is inserted at index 0, so the table ends up in
            // the order GetProperties returned.
            foreach (var property in properties_ProductInfo.Reverse())
            {
                // Unwraps nullable types, so an int? property counts as int and keeps its divisor
                // box.
                Type propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var layoutParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                var row = new TableRow(this);

                var label = new TextView(this);
                label.Text = property.Name;
                label.LayoutParameters = layoutParams;

                var inputColNo = new EditText(this);
                inputColNo.Tag = "iColNo" + property.Name;
                inputColNo.InputType = InputTypes.ClassNumber;
                inputColNo.Text = "0";
                inputColNo.TextChanged += _inputColNo_TextChanged;
                inputColNo.LayoutParameters = layoutParams;

                var inputDivisor = new EditText(this);
                inputDivisor.Tag = "iColNo" + property.Name;
                inputDivisor.InputType = InputTypes.TextFlagCapWords;
                // Invisible rather than Gone keeps the cell's space, so the columns stay aligned
                // for string properties.
                if (propertyType == typeof(string))
                {
                    inputDivisor.Visibility = ViewStates.Invisible;
                }
                inputDivisor.Text = "1";
                inputDivisor.TextChanged += _inputColNo_TextChanged;
                inputDivisor.LayoutParameters = layoutParams;

                row.AddView(label, 0);
                row.AddView(inputColNo, 1);
                row.AddView(inputDivisor, 2);
                tbl1.AddView(row, 0);
            }
        }

        /// <summary>
        /// Back goes through the on-screen back button and only when it is enabled and visible;
        /// otherwise the press is ignored, since the base method is not called.
        /// </summary>
        public override void OnBackPressed()
        {
            if (btnBack.Enabled && btnBack.Visibility == ViewStates.Visible)
            {
                btnBack.CallOnClick();
            }
        }

        private void SetUpActivityElements()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btn_info = FindViewById<ImageButton>(Resource.Id.btn_info);
            tbl1 = FindViewById<TableLayout>(Resource.Id.tbl1);

            tbl1_head = FindViewById<TableLayout>(Resource.Id.tbl1_head);
            tbl1_headToClick = FindViewById<TableLayout>(Resource.Id.tbl1_headToClick);
            tbl1_headToClick_img_lessOrMore = FindViewById<ImageView>(Resource.Id.tbl1_headToClick_img_lessOrMore);

            // Resource names decide behaviour below: "divisor_" boxes accept 1..1000, "fieldNo_"
            // boxes accept 0..30, and the SeparationChar box gets a hint listing separators.
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_SeparationChar));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_PricePurchase));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_PriceSell));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_QtyStock));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_Divisor));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_QtyPreset));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_PriceMin));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_Deposit));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_Col8));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_divisor_Col9));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_fieldNo_Barcode));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_fieldNo_Index));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_fieldNo_Name));
            editTexts.Add(FindViewById<EditText>(Resource.Id.et_inMode_fieldNo_PricePurchase));

            foreach (var item in editTexts)
            {
                var resName = item.Resources.GetResourceName(item.Id);
                if (resName.Contains("SeparationChar"))
                {
                    item.Hint = "; , TAB";
                }

                if (resName.Contains("divisor_"))
                {
                    item.SetFilters(new IInputFilter[] {
                        new MinMaxIntegerFilter(1, 1000),
                    });
                    item.Hint = "1..1000";
                }

                if (resName.Contains("fieldNo_"))
                {
                    item.SetFilters(new IInputFilter[] {
                        new MinMaxIntegerFilter(0, 30),
                    });
                    item.Hint = "0..30";
                }

                item.AfterTextChanged += EditText_AfterTextChanged;
                item.FocusChange += EditText_FocusChange;
            }
        }

        /// <summary>
        /// Fires both when a box gains and when it loses focus. If another box is cleared and
        /// empty, focus is sent back to it and the fill-divisor message is shown.
        /// </summary>
        private void EditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (sender is EditText eT)
            {
                if (EditText_last_focus_empty != null && eT != EditText_last_focus_empty)
                {
                    EditText_last_focus_empty.RequestFocus();
                    localMessage.ShowMessage(Resources.GetString(Resource.String.tv_fillDivisor) ?? "", true);
                }
            }
        }

        /// <summary>
        /// Writes the box to the config only when its text differs from the stored value and is not
        /// empty; an empty box is remembered instead of saved.
        /// </summary>
        private void EditText_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (sender is EditText eT)
            {
                // Formats the stored value the same way LoadParametersOnActivity does, so an
                // unchanged box compares equal. For example, a stored 100 becomes "100".
                string currentValue = $"{GetOrSetValueFromConfigToEditText(eT)}";
                if (eT.Text != currentValue)
                {
                    if (!string.IsNullOrEmpty(eT.Text))
                    {
                        EditText_last_focus_empty = null;
                        GetOrSetValueFromConfigToEditText(eT, true);
                        SaveParameters();
                    }
                    else
                    {
                        EditText_last_focus_empty = eT;
                    }
                }
                else
                {
                    // Text matches the stored value again, for example after the cleared value is
                    // retyped, so the focus lock is released.
                    EditText_last_focus_empty = null;
                }
            }
        }

        /// <summary>
        /// Finds the Parametry.ImpProdCSV property bound to a box by its resource name and returns
        /// its value; with setMode it first converts the box text to the property's type and stores
        /// it. Returns null when no property matches, which shows as an empty box. The first
        /// matching property wins, so declaration order decides between names that contain one
        /// another.
        /// </summary>
        private object GetOrSetValueFromConfigToEditText(EditText eT, bool setMode = false)
        {
            PropertyInfo[] importProdCSVConfigProperties = typeof(Parametry.ImpProdCSV).GetProperties();
            var resName = eT.Resources.GetResourceName(eT.Id);

            object boundValue = null;

            foreach (var field in importProdCSVConfigProperties)
            {
                // A divisor box binds when its resource name contains the full property name, for
                // example et_inMode_divisor_PriceSell matches a property divisor_PriceSell.
                bool boundToPropertyWithDivisor = resName.Contains(field.Name ?? "") && field.Name.Contains("divisor_");

                // A column-number box binds only to a property whose name follows "fieldNo_" in
                // the resource name, for example "Barcode" for et_inMode_fieldNo_Barcode.
                bool boundToPropertyWithFieldNo = !resName.Contains("divisor_") && resName.Contains("fieldNo_" + field.Name);

                // Any other box binds to a property whose name appears anywhere in its resource
                // name, for example et_inMode_SeparationChar matches SeparationChar.
                bool boundToNormalProperty = !resName.Contains("divisor_") && !resName.Contains("fieldNo_") && resName.Contains(field.Name ?? "");

                if (boundToPropertyWithDivisor || boundToPropertyWithFieldNo || boundToNormalProperty)
                {
                    if (setMode)
                    {
                        // Convert.ChangeType turns the text into the property's type, for example
                        // "12" becomes the int 12 for a column number.
                        object changedValue = Convert.ChangeType(eT.Text, field.PropertyType);
                        field.SetValue(importProdCSVConfigProperties, changedValue);
                    }

                    boundValue = field.GetValue(new object());
                    // Reads the value back after any write, so the caller gets what the property
                    // now holds.
                    break;
                }
            }
            return boundValue;
        }

        /// <summary>
        /// Copies each bound config value into its box, formatted with string interpolation.
        /// </summary>
        private void LoadParametersOnActivity()
        {
            foreach (var item in editTexts)
            {
                item.Text = $"{GetOrSetValueFromConfigToEditText(item)}";
            }
        }

        /// <summary>
        /// Saves only the ImpProdCsv setting group; a failure is shown as a long toast and the edit
        /// stays in memory.
        /// </summary>
        private void SaveParameters()
        {
            #region Obsługa wyjątków
            try
            {
                Parametry.SaveParameters_ForFileSynch(Parametry.EnumDynamicSettings.ImpProdCsv);
            }
            catch (Exception ex)
            {
                Toast.MakeText(ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
            #endregion Obsługa wyjątków
        }

        /// <summary>
        /// A read failure is shown as a long toast, and the screen then opens with whatever values
        /// Parametry already holds.
        /// </summary>
        private void LoadConfigurationParametersFromFile()
        {
            #region Obsługa wyjątków
            try
            {
                Parametry.LoadParameters_ForFileSynch(Parametry.EnumDynamicSettings.ImpProdCsv);
            }
            catch (Exception ex)
            {
                Toast.MakeText(ApplicationContext, ex.Message, ToastLength.Long).Show();
            }
            #endregion Obsługa wyjątków
        }

        private void _inputColNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is EditText editText)
            {
            }
        }
    }
}
