/*
 * Declares P/Invoke bindings for a native dispatcher library: version query, setup and teardown of
 * a handle, registration of a result callback, feature creation from image data, adding and
 * deleting features by uuid, and verify, identify and simultaneous matching, several with an
 * encrypted variant. cmid_initialize writes the handle that the later calls take. Buffers cross as
 * unmanaged pointers, each paired with an explicit size. Integer return codes can be turned into
 * text through PrintErrorResult.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client {
    internal class DispatcherLib {
        /// <summary>
        /// Every extern names this one library, so the native file name changes in one place; the
        /// runtime loads it when an extern is first called.
        /// </summary>
        internal const string _strlib = "dispatcherLib64.dll";

        /// <summary>
        /// The callback uses Cdecl while the exports use StdCall. The caller must keep the delegate
        /// passed to cmid_callbackRegistry referenced for as long as native code may call it,
        /// because the marshaled function pointer does not keep the delegate alive.
        /// </summary>
        [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
        internal delegate void CMID_Callback( CALTANOR_RESULT_INFO inf );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern void cmid_getLibVersion( out int major, out int minor, out int revision );

        /// <summary>
        /// The handle is passed by ref so native code can write it. licPath is a raw pointer, so
        /// the caller allocates and frees that memory.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_initialize(int model, ref IntPtr handle, int numOfProcess, int maxNumOfUsers, IntPtr licPath, int imageFormat );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_teminate( IntPtr _handle );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_callbackRegistry( IntPtr handle, CMID_Callback callback );

        /// <summary>
        /// FEATURE_DATA and RESULT_EVE_INFO go by reference so the native call can fill them.
        /// ret_feature_size comes back as an out value.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_create_feature( IntPtr handle, int height, int width, int src_size, IntPtr src_data, ref FEATURE_DATA ret_feature, out int ret_feature_size, ref RESULT_EVE_INFO eye_info );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_create_feature_encrypt( IntPtr handle, int height, int width, int src_size, IntPtr src_data, ref FEATURE_DATA ret_feature, out int ret_feature_size, ref RESULT_EVE_INFO eye_info );

        /// <summary>
        /// Each IntPtr buffer is paired with its size, and the memory must stay valid for the whole
        /// call. The two bool flags marshal as 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_insert_feature(
            IntPtr handle,
            IntPtr uuid, int uuid_size,
            IntPtr left_fet, int left_fet_size,
            IntPtr rigth_fet, int right_fet_size,
            bool init, bool raw_data );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_insert_feature_encrypted(
            IntPtr handle,
            IntPtr uuid, int uuid_size,
            IntPtr left_fet, int left_fet_size,
            IntPtr rigth_fet, int right_fet_size,
            bool init, bool raw_data );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_delete_feature( IntPtr handle, IntPtr uuid, int uuid_size );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_delete_all_feature( IntPtr handle );

        /// <summary>
        /// far_score goes as a pointer, and the score comes back through the out float.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_verify_match(
            IntPtr handle,
            IntPtr src_feature, int src_feature_size,
            IntPtr dst_feature, int dst_feature_size,
            IntPtr far_score, out float ret_score, IntPtr sm_key_data, int sm_key_size );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_verify_match_encrypted(
            IntPtr handle,
            IntPtr src_feature, int src_feature_size,
            IntPtr dst_feature, int dst_feature_size,
            IntPtr far_score, out float ret_score, IntPtr sm_key_data, int sm_key_size );

        /// <summary>
        /// ret_uuid is filled in place by the native call along with ret_score.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_identify_match(
            IntPtr handle,
            int whichEye, IntPtr feature, int feature_size,
            IntPtr far_score, int timeout, ref UUID_DATA ret_uuid, out float ret_score, IntPtr sm_key_data, int sm_key_size );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_identify_match_encrypted(
            IntPtr handle,
            int whichEye, IntPtr feature, int feature_size,
            IntPtr far_score, int timeout, ref UUID_DATA ret_uuid, out float ret_score, IntPtr sm_key_data, int sm_key_size );

        /// <summary>
        /// seqNo and echo_size are C# long, so they marshal as 64-bit values. cmid_request_match
        /// below passes its seqNo and echo_size as 32-bit int.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_simultaneous_match(
            IntPtr handle, long seqNo,
            IntPtr l_feature, int l_feature_size,
            IntPtr r_feature, int r_feature_size,
            IntPtr echo_txt, long echo_size, IntPtr sm_key_data, int sm_key_size );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_simultaneous_match_encrypted(
            IntPtr handle, long seqNo,
            IntPtr l_feature, int l_feature_size,
            IntPtr r_feature, int r_feature_size,
            IntPtr echo_txt, long echo_size, IntPtr sm_key_data, int sm_key_size );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_set_far_score( IntPtr handle, IntPtr far_score );

        /// <summary>
        /// Only an int status comes back; no match data is returned through these parameters.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_match(
            IntPtr handle,
            int seqNo, int whichEye, IntPtr feature, int feature_size,
            IntPtr echo_txt, int echo_size );


        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_pic_match(
            IntPtr handle,
            int seqNo, int whichEye, int height, int width,
            int src_size, IntPtr src_data, IntPtr echo_txt, int echo_size );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_request_pic_simultaneous_match(
            IntPtr handle,
            int seqNo, int l_height, int l_width, IntPtr l_src_data,
            int r_height, int r_width, IntPtr r_src_data,
            IntPtr echo_txt, int echo_size );

        /// <summary>
        /// The byte array marshals as a pointer to its first element for the call. No length is
        /// passed, so the native side decides how many bytes it reads.
        /// </summary>
        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_set_seed_key( IntPtr handle, byte[] key );

        [DllImport( _strlib, CallingConvention = CallingConvention.StdCall )]
        internal static extern int cmid_debug_level( IntPtr handle, int level );

        #region Result
		/// <summary>
		/// Writes the text that UMXResult maps for the code to standard output and returns nothing.
		/// </summary>
		public static void PrintErrorResult( int errCode ) {
			Console.WriteLine( UMXResult.GetDispatcherResultMsg(errCode) );
		}
		#endregion
	}
}
