namespace AlraTo.Client
{
	/// <summary>
	/// The GET..DELETE values 1 through 6 reuse the numbers of the HTTPREQ values, so the same
	/// number means a method in one context and a request in another; never compare across the two
	/// groups.
	/// </summary>
	public enum UMXC_EVENT_MSG
	{
		UMXC_HTTPMETHOD_GET = 0x1,

		UMXC_HTTPMETHOD_GET_PAGE = 0x2,

		UMXC_HTTPMETHOD_GET_PAGESIZE = 0x3,

		UMXC_HTTPMETHOD_POST = 0x4,

		UMXC_HTTPMETHOD_PUT = 0x5,

		UMXC_HTTPMETHOD_DELETE = 0x6,



        /// <summary>
        /// Request ids from here on must match the terminal's numbering, so they cannot be
        /// renumbered.
        /// </summary>
        UMXC_HTTPREQ_VERSION = 0x1,

        // 1. lock
        UMXC_HTTPREQ_LOCK = 0x2,

        // 2. config
        UMXC_HTTPREQ_CONFIG = 0x3,				

        UMXC_HTTPREQ_CONFIG_CURDOORSTATUS_DATA = 0x4,            // Door Current Status DATA

        //Door Current Status Push 한번만 간헐적으로 
        UMXC_HTTPREQ_CONFIG_DOORSTATUS_DATA = 0x5,				// Door Status DATA

        // Door Relay
        UMXC_HTTPREQ_CONFIG_RELAY = 0x6,

        // 3. camera
        UMXC_HTTPREQ_CAMERA = 0x7,				//Camera Capture Start

		UMXC_HTTPREQ_CAMERA_CONTROL_START = 0x8,

		UMXC_HTTPREQ_CAMERA_CONTROL_STOP = 0x9,

		UMXC_HTTPREQ_CAMERA_CONTROL_SETDEVICETIME = 10,

		UMXC_HTTPREQ_CAMERA_CONTROL_MATCH = 11,

		// 4. bimetric data
		UMXC_HTTPREQ_BIOMETRIC_DATA = 12,			//Capture Push

		UMXC_HTTPREQ_BIOMETRIC_DATA_SAVE_BMP_8 = 13,

		UMXC_HTTPREQ_BIOMETRIC_DATA_SAVE_BMP_24 = 14,

		UMXC_HTTPREQ_BIOMETRIC_DATA_LOAD_FILE = 15,

		UMXC_HTTPREQ_BIOMETRIC_DATA_SAVE_FILE = 16,



        // 5. preview area
        UMXC_HTTPREQ_PREVIEW = 17,				//Preview Push

		UMXC_HTTPREQ_PREVIEW_RAW = 18,			//Jpeg Preview Push

		UMXC_HTTPREQ_MATCH_DATA = 19,				//Match result Push



		// 6. user data
		UMXC_HTTPREQ_FACES = 20,

		UMXC_HTTPREQ_FACES_BY_UUID = 21,

		UMXC_HTTPREQ_FACE = 22,

		UMXC_HTTPREQ_FACE_BY_UUID_AND_SUBID = 23,



		// 7. subjects
		UMXC_HTTPREQ_SUBJECTS = 24,				//Get_Subject

		UMXC_HTTPREQ_SUBJECTS_USER_LIST = 25,

		UMXC_HTTPREQ_SUBJECT = 26,				//GET_SUBJECT_BY_UUID

		/// <summary>
		/// Spelled HTTPREG, not HTTPREQ; use the names exactly as written.
		/// </summary>
		UMXC_HTTPREG_SUBJECT_VACUUM = 27,
		UMXC_HTTPREG_SUBJECT_IS_EXIST_IRIS_TEMPLATE = 28,



		// 8. logs
		UMXC_HTTPREQ_LOG = 29,

		UMXC_HTTPREG_LOG_VACUUM = 30,

		UMXC_HTTPREQ_LOGS = 31,					//Get_Log

		UMXC_HTTPREQ_LATEST_LOGS = 32,			//GET_LOG_LASTEST

		UMXC_HTTPREQ_FROMTO_LOGS = 33,			//GET_LOGS_FROM_TO



		// 9. user infos
		UMXC_HTTPREQ_USERINFOS = 34,

		UMXC_HTTPREQ_USERINFO = 35,



		// 10. firmware update
		UMXC_HTTPREQ_UPDATE_START = 36,			//USB_FW_UPLOAD

		UMXC_HTTPREQ_UPDATE_PROGRESS = 37,

		UMXC_HTTPREQ_UPDATE_DONE = 38,



		
		UMXC_HTTPREQ_MANUAL_CONTROL = 39,

		
		UMXC_HTTPREQ_SCREENSAVER_LOGO = 40,

		UMXC_HTTPREQ_PC_ENROLL_LOGO = 41,

		UMXC_HTTPREQ_SUBJECTS_RECORD_VERSION = 42,


		UMXC_HTTPREQ_BIOMETRIC_DATA_VER1 = 43,


		UMXC_HTTPREQ_HEART_BEAT = 44,


        UMXC_HTTPREQ_CONTROL_CARD_START = 45,	//Local Matching-Card

		UMXC_HTTPREQ_CONTROL_CARD_STOP = 46,		//Local Matching-Card

		UMXC_HTTPREQ_CONTROL_CARD_DATA = 47,		//Local Matching Card Data

        UMXC_HTTPREQ_CONTROL_APB_CLEARALL = 48,	//APB Clear All

        UMXC_HTTPREQ_CONTROL_APB_CLEAR = 49,

		UMXC_HTTPREQ_USER = 50,


        UMXC_HTTPREQ_BIOMETRIC_DATA_VER2 = 51,	// face

        /// <summary>
        /// Marked in its own comment as not used.
        /// </summary>
        UMXC_HTTPREQ_FROMCOUNT_LOGS = 52,			//GET_LOGS_FROM_COUNT //사용안함

		UMXC_HTTPREQ_CARDS = 53,					//Get_Cards
		
		UMXC_HTTPREQ_DATABASE = 54,				//uumx_database_descriptor

		UMXC_HTTPREQ_CONTROL_MANUAL_OPERATION = 55,//uumx_manual_operation

		UMXC_HTTPREQ_CAMERA_CONTROL_REBOOT = 56, // (리부팅)uumx_reboot

		UMXC_HTTPREQ_COUNT_LOGS = 57, //GET_LOG_COUNT

		//2500일씩 지원
		UMXC_HTTPREQ_FROMDATE_LOGS = 58,			//GET_LOGS_FROM_TO_DATE

		//사용자 사용 기간
		UMXC_HTTPREQ_USER_AUTH_PERIOD = 59,		// User auth period

		UMXC_HTTPREQ_DB_DOWNLOAD_SIZE = 60,

		UMXC_HTTPREQ_DB_DOWNLOAD = 61,

		//1000개씩 메모리에 저장 후 다운로드 할 수 있도록 개선..
		UMXC_HTTPREQ_DB_DOWNLOAD_PARTIAL = 62,

		UMXC_HTTPREQ_DB_UPLOAD_START = 63,
		UMXC_HTTPREQ_DB_UPLOAD_PROGRESS = 64,
		UMXC_HTTPREQ_DB_UPLOAD_DONE = 65,
		/// <summary>
		/// Ids 43, 51 and 66 are numbered variants of BIOMETRIC_DATA (12).
		/// </summary>
		UMXC_HTTPREQ_BIOMETRIC_DATA_VER3 = 66,
	}
}
