/*
 * Builds the list of document types from XML and stores it in Parametry.Par49_doc_type_list. The
 * XML comes from Parametry.Par491_base_par_info_doctype_xml_value, or from a bundled asset when
 * that value is empty or "?". Each /dokumenty/dokument node becomes a DocType only when it has a
 * Nazwa element that is not self-closing; missing fields take defaults. The stored list is
 * replaced only when the new one has at least one entry, so an empty or unreadable document leaves
 * the previous list in place.
 */
using Android.Content.Res;
using BranoNo.Configuration;
using BranoNo.DataStructures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace BranoNo.Utilities
{
	public class DocTypeReaderTool
	{
		public void GetDocTypeList(AssetManager assetManager)
		{
			string blad = string.Empty;
			string dokumentText = Parametry.Par491_base_par_info_doctype_xml_value;
			List<DocType> doctp_list = new List<DocType>();
			try

			{
				if (string.IsNullOrEmpty(dokumentText) || dokumentText == "?")
				{
					using (StreamReader sr = new StreamReader(assetManager.Open("doc_type_Android_v5.6.txt")))
					{
						dokumentText = sr.ReadToEnd();
					}
				}
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched during LoadXml.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(dokumentText);

				XmlNodeList listNode = xmlDoc.SelectNodes("/dokumenty/dokument");
				foreach (XmlNode node in listNode)
				{
					//sprawdzam czy poszczególne pola istnieją
					bool isNazwaFound = false, isOpisFound = false, isDomyslnyFound = false, isPokazNaLiscieFound = false,
									isPotwierdzacIloscFound = false,
									isPozwalacDodawacFound = false,isPozwalacPrzekraczacFound = false, isPokazywacIloscZadanaFound = false;
					// Each child node is cast to XmlElement, so a comment or text child throws and
					// ends parsing in the catch below.
					foreach (XmlElement element in node)
					{
						// IsEmpty is true only for the self-closing form such as <Opis/>;
						// <Opis></Opis> counts as present, with empty text.
						if (element.Name == "Nazwa" && element.IsEmpty == false) isNazwaFound = true;
						if (element.Name == "Opis" && element.IsEmpty == false) isOpisFound = true;
						if (element.Name == "Domyslny" && element.IsEmpty == false) isDomyslnyFound = true;
						if (element.Name == "PokazNaLiscie" && element.IsEmpty == false) isPokazNaLiscieFound = true;
						if (element.Name == "PotwierdzacIlosc" && element.IsEmpty == false) isPotwierdzacIloscFound = true;
						if (element.Name == "PozwalacDodawac" && element.IsEmpty == false) isPozwalacDodawacFound = true;
						if (element.Name == "PozwalacPrzekraczac" && element.IsEmpty == false) isPozwalacPrzekraczacFound = true;
						if (element.Name == "PokazywacIloscZadana" && element.IsEmpty == false) isPokazywacIloscZadanaFound = true;
					}
					if (isNazwaFound == true)
					{
						DocType doctp = new DocType();
						doctp.DocType_Nazwa = node["Nazwa"].InnerText;
						doctp.DocType_Opis = isOpisFound == true ? node["Opis"].InnerText : "";
						// Convert.ToBoolean accepts only True or False in any case, and
						// Convert.ToInt32 only integer text; anything else, including empty text,
						// throws.
						doctp.DocType_Domyslny = isDomyslnyFound == true ? Convert.ToBoolean(node["Domyslny"].InnerText) : false;
						doctp.DocType_PokazNaLiscie = isPokazNaLiscieFound == true ? Convert.ToBoolean(node["PokazNaLiscie"].InnerText) : true;
						doctp.DocType_PotwierdzacIlosc = isPotwierdzacIloscFound == true ? Convert.ToBoolean(node["PotwierdzacIlosc"].InnerText) : true;
						doctp.DocType_PozwalacDodawac = isPozwalacDodawacFound == true ? Convert.ToInt32(node["PozwalacDodawac"].InnerText) : 0;
						doctp.DocType_PozwalacPrzekraczac = isPozwalacPrzekraczacFound == true ? Convert.ToInt32(node["PozwalacPrzekraczac"].InnerText) : 0;
						doctp.DocType_PokazywacIloscZadana = isPokazywacIloscZadanaFound == true ? Convert.ToBoolean(node["PokazywacIloscZadana"].InnerText) : true;
						doctp_list.Add(doctp);
					}
				}
			}
			catch (Exception e)
			{
				// Parsing stops but nothing is rethrown; documents added before the failure are
				// still stored below.
				blad = e.Message;
			}

			if (doctp_list != null && doctp_list.Count > 0)
			{
				Parametry.Par49_doc_type_list = doctp_list;
			}
		}
	}
}
