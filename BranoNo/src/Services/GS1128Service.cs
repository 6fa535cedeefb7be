using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using BranoNo.Configuration;

namespace BranoNo.Services
{
	public partial class GS1128Service
	{
		private Context _Context;

		public GS1128Service(Context ctx)
		{
			this._Context = ctx;
		}
		/// <summary>
		/// Reads the GTIN from AI 01 or 02, then the date from AI 17, then the batch from AI 10. It
		/// returns early with Info set when no GTIN or no date is found.
		/// </summary>
		public GS1128Barcode GS1128BarcodeAnalyze(string barcode)
		{
			GS1128Barcode zwrotGS1 = new GS1128Barcode();
			/*
			 * označení (01) GTIN je vždy uváděno jako první			2
			(02) GTIN, je-li použito, je vždy uváděno jako prvek 1		2
			(17) SPOTŘEBOVAT DO				datum						6			
			(10) DÁVKA/ŠARŽE				Až 20 alfanumerických znaků *) FNC1	A.N..20
			 */

			if (string.IsNullOrEmpty(barcode))
			{
				zwrotGS1.Info = "";
				return zwrotGS1;
			}
			// Only the first "01" or "02" is tried. It is accepted only when 14 characters follow
			// and ValidateGtin passes.
			var posCheck01 = barcode.IndexOf("01");
			var posCheck02 = barcode.IndexOf("02");
			var posCheck17 = 0;
			int posIndex = 0;
			if (posCheck01 >= 0 &&
				barcode.Length >= posCheck01 + 2 + 14
				&& ValidateGtin(barcode.Substring(posCheck01 + 2, 14)))
			{
				zwrotGS1.IZ_0102Opis = "(01) GTIN";
				zwrotGS1.IZ_01 = barcode.Substring(posCheck01 + 2, 14);
				// The date search starts after the GTIN digits.
				posIndex = posCheck01 + 2 + 14;
			}
			else if (posCheck02 >= 0 && barcode.Length >= posCheck02 + 2 + 14
					 && ValidateGtin(barcode.Substring(posCheck02 + 2, 14)))
			{
				zwrotGS1.IZ_0102Opis = "(02) GTIN";
				zwrotGS1.IZ_02 = barcode.Substring(posCheck02 + 2, 14);
				posIndex = posCheck02 + 2 + 14;
			}
			else
			{
				zwrotGS1.Info = this._Context.GetString(Resource.String.gs1_no_gtin) ?? "";
				return zwrotGS1;
			}
			string TextSearch17 = "17";
			// A "17" that is not followed by a valid yyMMdd date is skipped, and the search
			// resumes two characters further on.
			while ((posIndex = barcode.IndexOf(TextSearch17, posIndex)) != -1)
			{
				if (posIndex >= 0 && barcode.Length >= posIndex + 2 + 6
					&& IsDateValue(barcode.Substring(posIndex + 2, 6)).valid)
				{
					var dateValue = IsDateValue(barcode.Substring(posIndex + 2, 6));
					// IZ_17 starts as null, so appending to it yields just the formatted date.
					zwrotGS1.IZ_17 += $"{dateValue.date.ToString("dd.MM.yyyy")}";
					if (System.DateTime.Today > dateValue.date)
					{
						zwrotGS1.InfoColor = 3;
						zwrotGS1.Info = this._Context.GetString(Resource.String.gs1_date_exceeded) ?? "";
						zwrotGS1.DateExceeded = true;
					}
					else if (System.DateTime.Today >= dateValue.date.AddDays(Parametry.Par514_ExpiryDayAlert_GS128 * -1))
					{
						zwrotGS1.InfoColor = 2;
						zwrotGS1.Info = this._Context.GetString(Resource.String.gs1_date_near) ?? "";
					}
					else
					{
						zwrotGS1.InfoColor = 1;
						zwrotGS1.Info = "";
					}
					posCheck17 = posIndex + 2;
					break;
				}
				posIndex = posIndex + TextSearch17.Length;
			}
			// posCheck17 stays 0 when no date was found. This is reported as an error, and the
			// batch is not read.
			if (posCheck17 <= 0)
			{
				zwrotGS1.InfoColor = 3;
				zwrotGS1.Info = this._Context.GetString(Resource.String.gs1_no_date) ?? "";
				return zwrotGS1;
			}
			string TextSearch10 = "10";
			// The batch search starts after the date.
			posIndex = posCheck17 + 6;
			List<string> TextsAfterText10 = new List<string>();
			while ((posIndex = barcode.IndexOf(TextSearch10, posIndex)) != -1)
			{
				if (posIndex >= 0)
				{
					// Each candidate takes the rest of the barcode. The first one wins: "…10AB10C"
					// gives batch "AB10C".
					TextsAfterText10.Add(barcode.Substring(posIndex + 2, barcode.Length - (posIndex + 2)));
				}
				posIndex = posIndex + TextSearch10.Length;
			}
			// Null when no "10" follows the date.
			zwrotGS1.IZ_10 = TextsAfterText10?.FirstOrDefault();
			return zwrotGS1;
		}

		/// <summary>
		/// Parses exactly yyMMdd with invariant culture; day 00 is the last day of the month. On
		/// failure, valid is false and the date is DateTime.MinValue.
		/// </summary>
		public static (bool valid, DateTime date) IsDateValue(string dateValue)
		{
			DateTime validDateTime;
			System.DateTime orderDate;
			bool endOfMonth = dateValue?.Length == 6 && dateValue.EndsWith("00");
			bool validValue = DateTime.TryParseExact(endOfMonth ? dateValue.Substring(0, 4) + "01" : dateValue
				, "yyMMdd"
				, System.Globalization.CultureInfo.InvariantCulture
				, System.Globalization.DateTimeStyles.None
				, out validDateTime);
			orderDate = endOfMonth && validValue ? validDateTime.AddMonths(1).AddDays(-1) : validDateTime;
			return (validValue, orderDate);
		}
	}
}
