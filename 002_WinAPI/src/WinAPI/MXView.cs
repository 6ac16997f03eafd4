/*
 * Exposes a native view and animation engine to managed code as static forwarding calls, keeping
 * no state on the managed side. Window and object handles arrive as IntPtr and are cast to void*
 * inside unsafe blocks. Bool flags are sent either as-is or as 1/0 integers, depending on the
 * call. Native zero-terminated strings come back as managed byte arrays. Calls fall into a few
 * groups: engine setup and teardown, pose get/set by score, track and frame, queries on a cabinet
 * handle, playback control, and drawing into a window.
 */
using System;

namespace MXViewManagerWrapper
{
    /// <summary>
    /// Every member is static, so callers never create an instance; nothing here checks that
    /// Initialize ran before the other calls.
    /// </summary>
    public class MXView
    {
        /// <summary>
        /// Copies a zero-terminated native string into a new managed byte array without its
        /// terminator, leaving any text decoding to the caller. It first counts the bytes up to the
        /// first zero, then copies exactly that many, so an empty string yields a zero-length
        /// array. Example: bytes 'A','B',0 give length 2 and the array {65, 66}.
        /// </summary>
        private static unsafe byte[] CharPointerToByteArray( sbyte* ptr )
        {
            byte[] ret = null;
            int length;

            length = 0;
            // Comparing the sbyte to '\0' widens both sides to int, so this loop tests for a zero
            // byte.
            while( ptr[length] != '\0' ) {
                length++;
            }

            ret = new byte[length];

            for( int n = 0; n < length; n++ ) {
                // The sbyte-to-byte cast keeps the bit pattern, so bytes above 127, which read as
                // negative sbytes, come back as 128 to 255; for example -61 becomes 195.
                ret[n] = (byte)ptr[n];
            }

            return ret;
        }

        /* initialize */
        public static int Initialize( IntPtr instance )
        {
            // The unsafe block is needed only for the IntPtr-to-void* cast; the handle value
            // passes through unchanged, and the native int result is returned as-is.
            unsafe
            {
                return NativeMethods.MXViewInitialize( (void*)instance );
            }
        }

        /* release */
        public static void Release()
        {
            // Takes no argument, so it acts on engine state held on the native side rather than on
            // anything passed from here.
            NativeMethods.MXViewRelease();
        }

        /* create player */
        public static void CreatePlayer( IntPtr handle )
        {
            unsafe
            {
                // The window handle is forwarded as a raw pointer; ReleasePlayer takes no handle,
                // so the player it releases is tracked natively.
                NativeMethods.MXViewCreatePlayer( (void*)handle );
            }
        }

        /* release player */
        public static void ReleasePlayer()
        {
            NativeMethods.MXViewReleasePlayer();
        }

        /* device lost */
        public static bool IsDeviceLost()
        {
            // Returns the native flag unchanged; this wrapper takes no recovery step of its own.
            return NativeMethods.MXViewIsDeviceLost();
        }

        /* player get */
        public static int PlayerGetCurrentFrame( int score_id )
        {
            // Frame queries are keyed by score id alone; the pose getters below add track and
            // frame ids to select a single value.
            return NativeMethods.MXViewPlayerGetCurrentFrame( score_id );
        }

        /// <summary>
        /// Each pose getter reads one float component, the X, Y or Z of position or rotation, for
        /// one score, track and frame, so a full pose takes six calls. The ids are not
        /// range-checked here.
        /// </summary>
        public static float PlayerGetPosX( int score_id, int track_id, int frame_id )
        {
            return NativeMethods.MXViewPlayerGetPosX( score_id, track_id, frame_id );
        }

        public static float PlayerGetPosY( int score_id, int track_id, int frame_id )
        {
            return NativeMethods.MXViewPlayerGetPosY( score_id, track_id, frame_id );
        }

        public static float PlayerGetPosZ( int score_id, int track_id, int frame_id )
        {
            return NativeMethods.MXViewPlayerGetPosZ( score_id, track_id, frame_id );
        }

        public static float PlayerGetRotX( int score_id, int track_id, int frame_id )
        {
            return NativeMethods.MXViewPlayerGetRotX( score_id, track_id, frame_id );
        }

        public static float PlayerGetRotY( int score_id, int track_id, int frame_id )
        {
            return NativeMethods.MXViewPlayerGetRotY( score_id, track_id, frame_id );
        }

        public static float PlayerGetRotZ( int score_id, int track_id, int frame_id )
        {
            return NativeMethods.MXViewPlayerGetRotZ( score_id, track_id, frame_id );
        }

        /* player set */
        public static void PlayerSetPosX( int score_id, int track_id, int frame_id, float value  )
        {
            // The setters use the same score, track and frame addressing as the getters and write
            // one float component per call.
            NativeMethods.MXViewPlayerSetPosX( score_id, track_id, frame_id, value );
        }
        public static void PlayerSetPosY( int score_id, int track_id, int frame_id, float value )
        {
            NativeMethods.MXViewPlayerSetPosY( score_id, track_id, frame_id, value );
        }

        public static void PlayerSetPosZ( int score_id, int track_id, int frame_id, float value )
        {
            NativeMethods.MXViewPlayerSetPosZ( score_id, track_id, frame_id, value );
        }


        public static void PlayerSetRotX( int score_id, int track_id, int frame_id, float value )
        {
            NativeMethods.MXViewPlayerSetRotX( score_id, track_id, frame_id, value );
        }

        public static void PlayerSetRotY( int score_id, int track_id, int frame_id, float value )
        {
            NativeMethods.MXViewPlayerSetRotY( score_id, track_id, frame_id, value );
        }

        public static void PlayerSetRotZ( int score_id, int track_id, int frame_id, float value )
        {
            NativeMethods.MXViewPlayerSetRotZ( score_id, track_id, frame_id, value );
        }

        /* release cabinet */
        public static void ReleaseCabinet( IntPtr handle )
        {
            unsafe
            {
                // Cabinet calls all take the cabinet handle as their first argument and forward it
                // cast to void*.
                NativeMethods.MXViewReleaseCabinet( (void*)handle );
            }
        }

        public static int CabinetMergeScore( IntPtr dst_handle, IntPtr src_handle )
        {
            unsafe
            {
                // Takes two cabinet handles, destination first and source second, and returns the
                // native int result unchanged.
                return NativeMethods.MXViewCabinetMergeScore( (void*)dst_handle, (void*)src_handle );
            }
        }

        public static bool CabinetIsMetaScore( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetIsMetaScore( (void*)handle );
            }
        }

        public static bool CabinetIsStandardBone( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetIsStandardBone( (void*)handle );
            }
        }

        public static int CabinetStandardBoneToTrack( IntPtr handle, int bone_id )
        {
            unsafe
            {
                // The native int for this bone id is returned untouched, so any not-found value
                // the native side uses reaches the caller directly.
                return NativeMethods.MXViewCabinetStandardBoneToTrack( (void*)handle, bone_id );
            }
        }

        public static int CabinetGetTotalTexturePixels( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetTotalTexturePixels( (void*)handle );
            }
        }

        public static float CabinetGetRootPosition( IntPtr handle, int elem_id )
        {
            unsafe
            {
                // Each root getter returns a single float selected by elem_id, so reading several
                // components takes one call per element index.
                return NativeMethods.MXViewCabinetGetRootPosition( (void*)handle, elem_id );
            }
        }

        public static float CabinetGetRootRotation( IntPtr handle, int elem_id )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetRootRotation( (void*)handle, elem_id );
            }
        }

        public static float CabinetGetRootScaling( IntPtr handle, int elem_id )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetRootScaling( (void*)handle, elem_id );
            }
        }


        public static void SetPlayControlModeNormal( int id )
        {
            // Normal mode takes only the id; the loop, once and skip modes below also take a top
            // and end frame pair, passed through unchanged.
            NativeMethods.MXViewSetPlayControlModeNormal( id );
        }

        public static void SetPlayControlModeLoop( int id, int top, int end )
        {
            NativeMethods.MXViewSetPlayControlModeLoop( id, top, end );
        }

        public static void SetPlayControlModeOnce( int id, int top, int end )
        {
            NativeMethods.MXViewSetPlayControlModeOnce( id, top, end );
        }

        public static void SetPlayControlModeSkip( int id, int top, int end )
        {
            NativeMethods.MXViewSetPlayControlModeSkip( id, top, end );
        }

        public static void SetPlayControlChangePartsOff( int id, int parts, bool is_body )
        {
            // The bool is sent as an int, true as 1 and false as 0, whereas Draw passes its bool
            // directly.
            NativeMethods.MXViewSetPlayControlChangePartsOff( id, parts, is_body?1:0 );
        }

        public static void SetPlayControlMotionBlend( int id )
        {
            NativeMethods.MXViewSetPlayControlMotionBlend( id );
        }

        public static void SetScreenMode( int screen_mode )
        {
            NativeMethods.MXViewSetScreenMode( screen_mode );
        }

        public static void SetPictureControl( int index, int picture_id, int alpha, bool is_visible )
        {
            // The ids and alpha pass through unchanged, and is_visible becomes 1 or 0.
            NativeMethods.MXViewSetPictureControl( index, picture_id, alpha, is_visible? 1: 0 );
        }

        public static int CabinetGetPoseKeyTotal( IntPtr handle )
        {
            unsafe
            {
                // Pairs with CabinetGetPoseKeyTop, which takes a key id; the total is returned
                // unchanged.
                return NativeMethods.MXViewCabinetGetPoseKeyTotal( (void*)handle );
            }
        }

        public static int CabinetGetPoseKeyTop( IntPtr handle, int id )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetPoseKeyTop( (void*)handle, id );
            }
        }

        /* faces key */
        public static int CabinetGetFaceKeyTotal( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetFaceKeyTotal( (void*)handle );
            }
        }

        public static int CabinetGetFaceKeyTop( IntPtr handle, int id )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetFaceKeyTop( (void*)handle, id );
            }
        }

        /// <summary>
        /// Returns the face key name as raw bytes, using the same count-to-zero-then-copy steps as
        /// CharPointerToByteArray, written inline here. ret is reassigned inside the block, so its
        /// null start value is not what a normal return gives back.
        /// </summary>
        public static byte[] CabinetGetFaceKeyName( IntPtr handle, int id )
        {
            byte[] ret = null;
            unsafe
            {
                // The returned pointer is read directly by the scan and copy below, so it has to
                // point at zero-terminated data.
                sbyte* name = NativeMethods.MXViewCabinetGetFaceKeyName( (void*)handle, id );

                int length;

                length = 0;
                // Counting stops at the first zero byte, so the array holds only the bytes before
                // it; an empty name gives a zero-length array.
                while( name[length] != '\0' ) {
                    length++;
                }

                ret = new byte[length];

                for( int n = 0; n < length; n++ ) {
                    ret[n] = (byte)name[n];
                }
            }

            return ret;
        }

        /* labels */
        public static int CabinetGetLabelTotal( IntPtr handle, bool is_merge )
        {
            unsafe
            {
                // is_merge becomes 1 or 0; the label string and frame calls below take the same
                // flag alongside the label id.
                return NativeMethods.MXViewCabinetGetLabelTotal( (void*)handle, is_merge?1:0 );
            }
        }

        public static byte[] CabinetGetLabelString( IntPtr handle, int id, bool is_merge )
        {
            byte[] ret = null;
            unsafe
            {
                // The label text is copied to bytes with the same inline scan as
                // CabinetGetFaceKeyName, so the terminator is excluded.
                sbyte* label = NativeMethods.MXViewCabinetGetLabelString( (void*)handle, id, is_merge ? 1 : 0 );

                int length;

                length = 0;
                while( label[length] != '\0' ) {
                    length++;
                }

                ret = new byte[length];

                for( int n = 0; n < length; n++ ) {
                    ret[n] = (byte)label[n];
                }
            }

            return ret;
        }

        public static int CabinetGetLabelFrameTop( IntPtr handle, int id, bool is_merge )
        {
            unsafe
            {
                // A label's top frame and end frame come from two separate calls, each converting
                // is_merge to 1 or 0.
                return NativeMethods.MXViewCabinetGetLabelFrameTop( (void*)handle, id, is_merge ? 1 : 0 );
            }
        }

        public static int CabinetGetLabelFrameEnd( IntPtr handle, int id, bool is_merge )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetLabelFrameEnd( (void*)handle, id, is_merge ? 1 : 0 );
            }
        }

        public static int CabinetGetBodyIndex( IntPtr handle, int parts_number )
        {
            unsafe
            {
                // The body, hair, face and accessory index getters each take a parts number and
                // return the native int unchanged.
                return NativeMethods.MXViewCabinetGetBodyIndex( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetHairIndex( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetHairIndex( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetFaceIndex( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetFaceIndex( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetAccessoryIndex( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetAccessoryIndex( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetCharacterHeight( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetCharacterHeight( (void*)handle );
            }
        }
        
        public static int CabinetGetBodyCount( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetBodyCount( (void*)handle );
            }
        }

        public static int CabinetGetHairCount( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetHairCount( (void*)handle );
            }
        }

        public static int CabinetGetFaceCount( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetFaceCount( (void*)handle );
            }
        }

        public static int CabinetGetAccessoryCount( IntPtr handle )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetAccessoryCount( (void*)handle );
            }
        }

        public static byte[] CabinetGetBodyAliasName( IntPtr handle, int parts_number )
        {
            byte[] ret;
            unsafe
            {
                sbyte* name = NativeMethods.MXViewCabinetGetBodyAliasName( (void*)handle, parts_number );
                // Alias names go through CharPointerToByteArray, so all four alias getters return
                // bytes without the terminating zero and leave decoding to the caller.
                ret = CharPointerToByteArray( name );
            }

            return ret;
        }

        public static byte[] CabinetGetHairAliasName( IntPtr handle, int parts_number )
        {
            byte[] ret;
            unsafe
            {
                sbyte* name = NativeMethods.MXViewCabinetGetHairAliasName( (void*)handle, parts_number );
                ret = CharPointerToByteArray( name );
            }

            return ret;
        }

        public static byte[] CabinetGetFaceAliasName( IntPtr handle, int parts_number )
        {
            byte[] ret;
            unsafe
            {
                sbyte* name = NativeMethods.MXViewCabinetGetFaceAliasName( (void*)handle, parts_number );
                ret = CharPointerToByteArray( name );
            }

            return ret;
        }

        public static byte[] CabinetGetAccessoryAliasName( IntPtr handle, int parts_number )
        {
            byte[] ret;
            unsafe
            {
                sbyte* name = NativeMethods.MXViewCabinetGetAccessoryAliasName( (void*)handle, parts_number );
                ret = CharPointerToByteArray( name );
            }

            return ret;
        }

        public static int CabinetGetBodyThumbnailSize( IntPtr handle, int parts_number )
        {
            unsafe
            {
                // Only this int value is returned; no thumbnail data is copied by these calls.
                return NativeMethods.MXViewCabinetGetBodyThumbnailSize( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetHairThumbnailSize( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetHairThumbnailSize( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetFaceThumbnailSize( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetFaceThumbnailSize( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetAccessoryThumbnailSize( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetAccessoryThumbnailSize( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetBodyOrderWeight( IntPtr handle, int parts_number )
        {
            unsafe
            {
                // Order weights are exposed for body, hair and face; accessories instead expose a
                // bool through CabinetGetAccessoryIsShow.
                return NativeMethods.MXViewCabinetGetBodyOrderWeight( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetHairOrderWeight( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetHairOrderWeight( (void*)handle, parts_number );
            }
        }

        public static int CabinetGetFaceOrderWeight( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetFaceOrderWeight( (void*)handle, parts_number );
            }
        }

        public static bool CabinetGetAccessoryIsShow( IntPtr handle, int parts_number )
        {
            unsafe
            {
                return NativeMethods.MXViewCabinetGetAccessoryIsShow( (void*)handle, parts_number );
            }
        }

        public static void MakeSimpleProject()
        {
            // Takes no arguments and returns nothing, so any effect shows only through later
            // native calls.
            NativeMethods.MXViewMakeSimpleProject();
        }

        public static void WindowProc( IntPtr hwnd, int message, IntPtr wparam, IntPtr lparam )
        {
            unsafe
            {
                // Forwards a window message to the native side. hwnd, wparam and lparam are cast
                // to void*, and the message code passes as an int. Nothing is returned, so the
                // caller's own message handling still decides what result to give back.
                NativeMethods.MXViewWindowProc( (void*)hwnd, message, (void*)wparam, (void*)lparam );
            }
        }

        public static void Draw( bool is_loaded )
        {
            // is_loaded is passed as a bool directly, unlike the calls that send 1 or 0.
            NativeMethods.MXViewDraw( is_loaded );
        }

        public static void DrawHwnd( bool is_loaded, IntPtr hwnd, int sx, int sy, int dx, int dy, int w, int h )
        {
            unsafe
            {
                // The window pointer, the coordinate pairs sx,sy and dx,dy, and the size w,h are
                // all passed unchanged.
                NativeMethods.MXViewDrawHwnd( is_loaded, (void*)hwnd, sx, sy, dx, dy, w, h );
            }
        }

        public static void DrawHwndPreview( bool is_loaded, IntPtr hwnd, int sx, int sy, int dx, int dy, int w, int h )
        {
            unsafe
            {
                // Takes the same arguments as DrawHwnd, routed to a separate native preview call.
                NativeMethods.MXViewDrawHwndPreview( is_loaded, (void*)hwnd, sx, sy, dx, dy, w, h );
            }
        }
    }
}
