/*
 * Reads a stored item: the item header is consumed first, then the rest of the stream is parsed as
 * XML into a flat array of OZParameter objects in document order. A single forward pass keeps a
 * little state about the enclosing elements. It tracks whether it is inside a parameter set or
 * form parameter block, and whether it is inside an FX item, whose name, URL and character set are
 * copied into each parameter read there. Element names decide which nodes become parameters, and
 * an XML syntax error ends the parse with a bind exception.
 */
using System;
using oz.util;
using System.Collections;
using System.Xml;
using oz.framework.repository;
using oz.framework.log;
using oz.framework.policy;
using OZItemHeader = oz.framework.data.item.ItemFileHeader;

namespace oz.dm.meta.querylanguage
{
	/// <summary> This class reads and parses the parameters, which takes for a criteria.
	/// There are three kind of criteria are supporting:
	/// 1-Oz Custom 
	/// 2-EDIT PARAMETERS (oz4i)
	/// 3-OZ FORM PARAMETERS (oz2i)
	/// 
	/// </summary>
	internal class ParamLoader
	{
        /// <summary>
        /// These are element and attribute names as they appear in the item XML; the == checks
        /// against them are exact, case-sensitive matches.
        /// </summary>
        private const string _ELEMENT_PARAM_SET = "OZPARAMETERSET";
        private const string _ELEMENT_PARAM_FIELD = "PARAMFIELD";
        private const string _ELEMENT_PARAM_FIELDNAME = "FIELDNAME";
        private const string _ATTRIBUTE_FIELDNAME = "NAME";
        private const string _ATTRIBUTE_VALUE = "VALUE";
        private const string _ATTRIBUTE_TYPE = "TYPE";
        private const string _ATTRIBUTE_DESC = "DESCRIPTION";
        private const string _ELEMENT_FORMPARAMS = "OZFORMPARAMS";
        private const string _ELEMENT_FORMPARAM = "OZFORMPARAM";
        private const string _ELEMENT_CALCULATEFIELD = "CALCULATEFIELD";
        private const string _ELEMENT_FORMCALCULATEDPARAM = "OZFORMCALCULATEDPARAM";
        private const string _ELEMENT_FXITEM = "OZFXITEM";
        private const string _ATTRIBUTE_URL = "URL";


        /// <summary> This method reads and parses the parameters, which takes for a criteria.
        /// There are three kind of criteria are supporting:
        /// 1-Oz Custom 
        /// 2-EDIT PARAMETERS (oz4i)
        /// 3-OZ FORM PARAMETERS (oz2i)
        /// </summary>
        /// <param name="in">The input file stream which will be parsed. </param>
        /// <param name="itemType">Type of an oz item.</param>
        /// <returns> A <code>Parammeter[]</code> object.</returns>
        public static oz.util.OZParameter[] ParseParameters(System.IO.Stream @in, OZItemType itemType)
        {

			OZItemHeader header = new OZItemHeader (itemType.ToString());
			// FetchHeader takes the stream by reference, so the XML reader below is created on the
			// stream as FetchHeader leaves it.
			header.FetchHeader(ref @in);
			
			XmlTextReader xmlRd = new XmlTextReader(@in);
			// With no resolver set, references to external DTDs or entities are not fetched while
			// reading.
			xmlRd.XmlResolver = null;

			System.Collections.ArrayList params_Renamed = new System.Collections.ArrayList();
			bool isFormType = false;
            bool isFxForm = false;
            string currentFxFormItemName = null;
            string frameworkUrl = String.Empty;
            string paramCharSet = String.Empty;
			try
			{
				while (xmlRd.Read())
				{
                    if (XmlNodeType.Element == xmlRd.NodeType)
                    {
                        // Only non-empty start tags set the flag. An empty element produces no
                        // EndElement node, so a flag set there would never be cleared.
                        if (!xmlRd.IsEmptyElement && (_ELEMENT_PARAM_SET == xmlRd.Name || _ELEMENT_FORMPARAMS == xmlRd.Name))
                        {
                            isFormType = true;
                        }
                        if (!xmlRd.IsEmptyElement && _ELEMENT_FXITEM == xmlRd.Name)
                        {
                            currentFxFormItemName = xmlRd.GetAttribute("NAME");
                            isFxForm = true;
                            frameworkUrl = xmlRd.GetAttribute(_ATTRIBUTE_URL);
                            // FrameworkURL and ParamCharSet are not cleared at the FX item's end
                            // tag, so later parameters keep the last item's values. Only the name
                            // and flag are reset there.
                            paramCharSet = xmlRd.GetAttribute("PARAMCHARSET");
                        }

                        // PARAMFIELD and OZFORMPARAM elements are always candidates; calculated
                        // fields count only while inside a parameter set or form parameter block.
                        if (OZString.IsIncluded(xmlRd.Name, new string[] { _ELEMENT_PARAM_FIELD, _ELEMENT_FORMPARAM }) ||
                            (isFormType && OZString.IsIncluded(xmlRd.Name, new string[] { _ELEMENT_CALCULATEFIELD, _ELEMENT_FORMCALCULATEDPARAM })))
                        {

                            string paramName = xmlRd.GetAttribute(_ATTRIBUTE_FIELDNAME);
                            string paramValue = xmlRd.GetAttribute(_ATTRIBUTE_VALUE);
                            // A missing TYPE attribute goes to OZString.ParseInt with 12 as the
                            // fallback, the same number OZParameter uses as its default type.
                            int paramType = OZString.ParseInt(xmlRd.GetAttribute(_ATTRIBUTE_TYPE), 12);
                            string paramDesc = xmlRd.GetAttribute(_ATTRIBUTE_DESC);

                            // Some inputs name the parameter with a FIELDNAME attribute instead of
                            // NAME.
                            if (paramName == null)
                                paramName = xmlRd.GetAttribute(_ELEMENT_PARAM_FIELDNAME);

                            // Outside an FX item, a PARAMFIELD is kept only if it has an
                            // EDITFIELDTYPE attribute. For example, a PARAMFIELD with only NAME is
                            // skipped, while one that also has EDITFIELDTYPE is kept. Other
                            // candidate elements are always kept.
                            if (isFxForm || !(_ELEMENT_PARAM_FIELD == xmlRd.Name && xmlRd.GetAttribute("EDITFIELDTYPE") == null))
                            {
                                OZParameter param = new OZParameter(paramName, paramValue, paramType, paramDesc);
                                param.IsFXParameter = isFxForm;
                                param.FXItemName = currentFxFormItemName;
                                param.FrameworkURL = frameworkUrl;
                                param.ParamCharSet = paramCharSet;
                                params_Renamed.Add(param);
                            }
                        }
                    }
                    else if (XmlNodeType.EndElement == xmlRd.NodeType)
                    {
                        if (_ELEMENT_PARAM_SET == xmlRd.Name || _ELEMENT_FORMPARAMS == xmlRd.Name)
                        {
                            isFormType = false;
                        }
                        if (_ELEMENT_FXITEM == xmlRd.Name)
                        {
                            currentFxFormItemName = null;
                            isFxForm = false;
                        }
                    }
                }
			}
			catch (System.Xml.XmlException e)
			{
                // Only XmlException is caught here; it is logged and rethrown as a bind exception
                // that carries its message text.
                string errMsg = "Error handling file; " + e.Message;
				log.Error(errMsg);

                throw oz.framework.policy.SecureLevelFactory.GetOZBindException(errMsg);
			}

			// An input with no matching elements gives an empty array.
			return OZParameter.ToArray(params_Renamed);
		}

        private static readonly OZLog log = OZLogManager.GetLogger("ParamLoader");
		
	}
}
