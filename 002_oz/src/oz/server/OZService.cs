/*
 * Keeps service-wide switches in static fields, so every instance and every caller in the process
 * share one state. initialize fills them from the loaded properties and, outside bare-server mode,
 * from each licence attribute, then logs the result; save writes the properties back out. The Use*
 * setters let other code, such as the bare server loader, change switches after initialize has
 * run, and a later initialize outside bare-server mode overwrites those switches from the licences
 * again.
 */
using OZConfigBase = PropertiesConfigurationFile;
using OZLicenseAttribute = oz.framework.license.OZLicenseInfo;
using OZLicenseManager = oz.script.LicenseInfo;
namespace oz.server
{
	/// <summary>
	/// OZ 서비스 설정을 관리한다.
	/// </summary>
	internal sealed class OZService : OZConfigBase
	{
		private static oz.system2.ServiceTarget s_serviceTarget;

		private static bool s_serverIsInService = false;
		private static bool s_webServiceIsInService = false;
		private static bool s_clearQuestInService = false;
		private static bool s_dataServiceType = true;
		private static bool s_useWebService = false;
		private static bool s_useServerBind = false;
		private static bool s_useEform = false;
		private static string s_requestURI = null;
		/// <summary>
		/// Public and written from outside, where the bare server loader sets it to 1 on an e-form
		/// change; nothing in this class reads or resets it.
		/// </summary>
		public static int SettingChangedFlag = 0;
		private static bool s_useDialogueFlow = false;
		private static bool s_useHandWriting = false;
		private static bool s_useBraille = false;
		private static bool s_useMultiScreenChat = false;
		private static int s_ozrLimitCount = 0;

		internal OZService() : base(PathFinder.ServiceConfigFileName, OZBareServerConfiguration.Null, false)
		{
		}

		internal static bool ServerIsInService
		{
			get
			{
				return s_serverIsInService;
			}
		}

		internal static bool WebServiceIsInService
		{
			get
			{
				return s_webServiceIsInService;
			}
		}

		internal static bool ReportWebServiceAvailable
		{
			get
			{
				// s_serviceTarget is a bit set: the report service counts as available when either
				// of the two low bits is set, and the application service only for the lowest, so
				// a value of 2 makes this true and ApplicationWebServiceAvailable false.
				return 0 != ((int)s_serviceTarget & 3);
			}
		}

		internal static bool ApplicationWebServiceAvailable
		{
			get
			{
				return 0 != ((int)s_serviceTarget & 1);
			}
		}

		internal static bool ClearQuestInService
		{
			get
			{
				return s_clearQuestInService;
			}
		}

		internal static bool UseWebService
		{
			get
			{
				return s_useWebService;
			}
			set
			{
				s_useWebService = value;
			}
		}

		internal static bool UseServerBind
		{
			get
			{
				return s_useServerBind;
			}
			set
			{
				s_useServerBind = value;
			}
		}

		internal static bool UseEform
		{
			get
			{
				return s_useEform;
			}
			set
			{
				s_useEform = value;
			}
		}

		internal override string Name
		{
			get
			{
				return "Service";
			}
		}

		internal static bool DataServiceType
		{
			get
			{
				return s_dataServiceType;
			}
		}

		internal static string RequestURI
		{
			get
			{
				return s_requestURI;
			}
			set
			{
				s_requestURI = value;
			}
		}

		internal static bool UseDialogueFlow
		{
			get
			{
				return s_useDialogueFlow;
			}
			set
			{
				s_useDialogueFlow = value;
			}
		}

		internal static bool UseHandWriting
		{
			get
			{
				return s_useHandWriting;
			}
			set
			{
				s_useHandWriting = value;
			}
		}

		internal static bool UseBraille
		{
			get
			{
				return s_useBraille;
			}
			set
			{
				s_useBraille = value;
			}
		}

		internal static bool UseMultiScreenChat
		{
			get
			{
				return s_useMultiScreenChat;
			}
			set
			{
				s_useMultiScreenChat = value;
			}
		}

		internal static int OZRLimitCount
		{
			get
			{
				return s_ozrLimitCount;
			}
			set
			{
				s_ozrLimitCount = value;
			}
		}

		protected internal override void initialize(oz.util.OZProperties props, bool throwOnError)
		{
			s_serverIsInService = props.GetBoolProperty("enable_ozserver", true);
			s_webServiceIsInService = props.GetBoolProperty("enable_webservice", true);
			// Reset on every call so licence bits from an earlier initialize do not linger.
			s_serviceTarget = oz.system2.ServiceTarget.None;

			string defaultType = props.GetProperty("dataservice_defaulttype");
			// The lower-case key wins; only when it is absent is the mixed-case spelling read, and
			// save writes that spelling back under the lower-case key, so a saved file holds only
			// the lower-case form.
			if (defaultType == null)
			{
				s_dataServiceType = props.GetBoolProperty("dataservice_defaultType", true);
			}
			else
			{
				s_dataServiceType = props.GetBoolProperty("dataservice_defaulttype", true);
			}

			// In bare-server mode the licence-driven flags keep their field defaults or whatever
			// the setters assigned.
			if (!oz.util.OZSystem.IsBareServer)
			{
				// Each attribute either adds its Target bits or clears them: x ^= x & t removes
				// exactly the bits of t, so a target of 3 and an attribute with Target 1 and no
				// web service leave 2. The other flags are overwritten on every pass, so the last
				// attribute decides them.
				foreach (OZLicenseAttribute attribute in OZLicenseManager.LicenseAttributes)
				{
					if (attribute.UseWebService && s_webServiceIsInService)
					{
						s_serviceTarget |= attribute.Target;
					}
					else
					{
						s_serviceTarget ^= s_serviceTarget & attribute.Target;
					}
					s_useWebService = attribute.UseWebService;
					s_clearQuestInService = attribute.UseClearQuest;
					s_useServerBind = attribute.ServerBind;
					s_useEform = attribute.UseEform;
					s_useDialogueFlow = attribute.UseDIAOGUEFLOW;
					s_useHandWriting = attribute.UseHANDWRITING;
					s_useBraille = attribute.UseBRAILLE;
				}
			}
			else if (s_webServiceIsInService)
			{
				// A bare server runs under the all-products licence it is given at start.
				s_serviceTarget = oz.system2.ServiceTarget.All;
			}

			Logger.Info("OZ Server is" + (s_serverIsInService ? string.Empty : " not") + " in service");
			Logger.Info("OZ WebService is" + (s_webServiceIsInService ? string.Empty : " not") + " in service");
			Logger.Info("OZ WebService is serviced to " + s_serviceTarget.ToString());
			Logger.Info("OZ ClearQuest is" + (s_clearQuestInService ? string.Empty : " not") + " in service");
			Logger.Info("OZ ServerBind is " + (s_useServerBind ? string.Empty : "not") + "in service");
			Logger.Info("OZ eForm is " + (s_useEform ? string.Empty : "not") + "in service");
			Logger.Info("OZ DialgueFlow is " + (s_useDialogueFlow ? string.Empty : "not") + "in service");
			Logger.Info("OZ HandWriting is " + (s_useHandWriting ? string.Empty : "not") + "in service");
			Logger.Info("OZ Braille is " + (s_useBraille ? string.Empty : "not") + "in service");
		}

		protected internal override void save(System.IO.Stream @out)
		{
			Logger.Info("Start to save properties.");
			// Disposing the StreamWriter also closes @out, so the caller's stream cannot be used
			// after save returns.
			using (System.IO.StreamWriter writer = new System.IO.StreamWriter(@out))
			{
				writer.WriteLine("###");
				writer.WriteLine("###    configuraion of OZ Service");
				// The header stamp uses local time.
				writer.WriteLine("###    Last Modified : " + System.DateTime.Now);
				writer.WriteLine("###");
				foreach (oz.util.StringDictionaryEntry entry in Properties)
				{
					if (entry.Key == "dataservice_defaultType")
					{
						writer.WriteLine("dataservice_defaulttype=" + entry.Value);
					}
					else
					{
						writer.WriteLine(entry.Key + "=" + entry.Value);
					}
				}
				writer.WriteLine("###    End.");
				writer.Flush();
				Logger.Info("End save properties.");
			}
		}
	}
}
