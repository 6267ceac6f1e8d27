/*
 * Numeric message codes for SVG viewer and scheduler jobs. Each job type uses three consecutive
 * codes for request, check and get, for example 122 to 124 for scheduler print. Codes 119 to 121
 * and 131 to 132 are not assigned.
 */
namespace oz.framework.svgviewer{
	[oz.util.DenyObfuscation]
	public enum Messages {
		SVGVIEWER_NEWFRAME 			= 110,
		SVGVIEWER_CHECKSTATUS 		= 111,
		SVGVIEWER_GETPAGE 			= 112,
		SVGVIEWER_REQUEST_EXPORT 	= 113,
		SVGVIEWER_CHECK_EXPORT 		= 114,
		SVGVIEWER_GET_EXPORT 		= 115,
		SVGVIEWER_REQUEST_PRINT 	= 116,
		SVGVIEWER_CHECK_PRINT 		= 117,
		SVGVIEWER_GET_PRINT 		= 118,
		REQUEST_SCHEDULER_PRINT 	= 122,
		CHECK_SCHEDULER_PRINT 		= 123,
		GET_SCHEDUlER_PRINT 		= 124,
		REQUEST_SCHEDULER_EXPORT 	= 125,
		CHECK_SCHEDULER_EXPORT		= 126,
		GET_SCHEDUlER_EXPORT		= 127,
		SVGVIEWER_GETMHTPAGE 		= 128,
		SVGVIEWER_GETIMAGE 			= 129,
		SVGVIEWER_GETPDFPAGE 		= 130,
		REQUEST_SCHEDULER_REFLECT 	= 133,
		CHECK_SCHEDULER_REFLECT 	= 134,
		GET_SCHEDUlER_REFLECT 		= 135
	}
}
