/*
 * Numbers the script events of a data module; OZDataModule fires them with the target component,
 * and the script module runs the event registered for that id and component name.
 */
namespace oz.dm
{
	/// <summary>
	/// Script event times of a data module (ODI attribute EVENTID).
	/// </summary>
	public enum EventID
	{
		/// <summary>
		/// OnPreBind fires before any store is initialized; OnPostBind fires in a finally block, so
		/// it also runs after a failed bind.
		/// </summary>
		OnPreBind					= 1,
		OnPostBind					= 2,
		OnStoreInitialize			= 3,
		OnStorePostInitialize		= 4,
		OnStoreFinalize				= 5,
		OnStoreTransactionCommit	= 6,
		OnStoreTransactionRollback	= 7,
		OnSetInitialize				= 8,
		OnSetPreBind				= 9,
		OnSetPostBind				= 10,
		OnSetFinalize				= 11,
		OnSetInsert					= 12,
		OnSetUpdate					= 13,
		OnSetDelete					= 14,
		TR_OnInitialize				= 15,
		TR_OnPreTransaction			= 16,
		TR_OnExecute				= 17,
		TR_OnPostTransaction		= 18,
		TR_OnFinalize				= 19,
		TS_OnInitialize				= 20,
		TS_PreExecuteTransaction	= 21,
		TS_PostExecuteTransaction	= 22,
		TS_OnFinalize				= 23,
		DF_GetFieldData				= 24,
		Functions					= 25,
		CALCULATEDFIELD_ONEVAL		= 4001
	}
}
