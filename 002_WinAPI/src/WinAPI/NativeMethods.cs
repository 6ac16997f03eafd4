/*
 * Stdcall P/Invoke declarations for the native MXViewManager.dll. They cover a global lifecycle
 * (initialize, create and release a player), per-score keyframes and play-control modes, draw
 * calls, and queries on cabinets, which are passed as pointers to their text. No function takes a
 * context object, so player, project and merge state live inside the DLL and are shared by every
 * caller in the process. Handles, window parameters and returned names stay as raw void* and
 * sbyte*, which leaves conversion and string copying to the caller.
 */
using System.Runtime.InteropServices;

namespace MXViewManagerWrapper
{
    /// <summary>
    /// unsafe is required by the pointer types in the signatures, and internal keeps these raw
    /// stubs inside this assembly.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        /// <summary>
        /// The DLL is loaded and each entry point is bound on its first call, so an absent DLL or
        /// export shows up at that point as DllNotFoundException or EntryPointNotFoundException.
        /// The result is a status, not a handle: the tests expect -1 for a null instance and 0
        /// otherwise. The example and tests pair it with MXViewCreatePlayer and undo both in
        /// reverse order, player first.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewInitialize( void* instance );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewRelease();

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewCreatePlayer( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewReleasePlayer();

        /// <summary>
        /// A bool return gets the default 4-byte Win32 BOOL marshaling, so any nonzero int from the
        /// DLL reads as true; the other bool returns below work the same way.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern bool MXViewIsDeviceLost();

        /// <summary>
        /// Current frame of one score id. Draws move it, the Loop mode sets it to the loop's top
        /// (10 in the tests), and MXViewMakeSimpleProject sets it back to 0.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewPlayerGetCurrentFrame( int score_id );

        /// <summary>
        /// This getter and the five after it read one float keyed by (score_id, track_id, frame_id)
        /// and channel, and a key never written reads 0. The setters below overwrite only their own
        /// channel, so setting PosX twice leaves Y, Z and the rotations unchanged.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewPlayerGetPosX( int score_id, int track_id, int frame_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewPlayerGetPosY( int score_id, int track_id, int frame_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewPlayerGetPosZ( int score_id, int track_id, int frame_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewPlayerGetRotX( int score_id, int track_id, int frame_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewPlayerGetRotY( int score_id, int track_id, int frame_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewPlayerGetRotZ( int score_id, int track_id, int frame_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewPlayerSetPosX( int score_id, int track_id, int frame_id, float value );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewPlayerSetPosY( int score_id, int track_id, int frame_id, float value );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewPlayerSetPosZ( int score_id, int track_id, int frame_id, float value );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewPlayerSetRotX( int score_id, int track_id, int frame_id, float value );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewPlayerSetRotY( int score_id, int track_id, int frame_id, float value );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewPlayerSetRotZ( int score_id, int track_id, int frame_id, float value );

        /// <summary>
        /// Releases the DLL's data for one cabinet, and callers still free the pointer's buffer
        /// themselves afterwards. Releasing a cabinet that was merged into another removes its
        /// labels from that cabinet's merged view (the test's total falls from 3 to 2), so the
        /// source must outlive any merged reads.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewReleaseCabinet( void* handle );

        /// <summary>
        /// Adds src's score to dst and returns 1 in the tests. Only queries with a nonzero is_merge
        /// see merged items: after one label is merged into a cabinet with two, the totals are 2
        /// and 3, and the new label sits at index 2.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetMergeScore( void* dst_handle, void* src_handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern bool MXViewCabinetIsMetaScore( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern bool MXViewCabinetIsStandardBone( void* handle );

        /// <summary>
        /// Maps a standard bone id to a track id; for the test line 'bone_track 3 7', bone 3 gives
        /// track 7.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetStandardBoneToTrack( void* handle, int bone_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetTotalTexturePixels( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewCabinetGetRootPosition( void* handle, int elem_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewCabinetGetRootRotation( void* handle, int elem_id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern float MXViewCabinetGetRootScaling( void* handle, int elem_id );

        /// <summary>
        /// Each mode call sets how one score's frame moves on later draws. After MakeSimpleProject
        /// and three loaded draws, the tests expect these frames: Loop 10..12 on 10 (10, 11, 12,
        /// then wrap), Once 5..6 on 6, Skip 2..8 on 9, and Normal on 3.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetPlayControlModeNormal( int id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetPlayControlModeLoop( int id, int top, int end );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetPlayControlModeOnce( int id, int top, int end );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetPlayControlModeSkip( int id, int top, int end );

        /// <summary>
        /// is_body, like is_visible and is_merge further down, is a plain int, so the caller passes
        /// 0 or nonzero and no bool marshaling happens.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetPlayControlChangePartsOff( int id, int parts, int is_body );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetPlayControlMotionBlend( int id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetScreenMode( int screen_mode );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewSetPictureControl( int index, int picture_id, int alpha, int is_visible );

        /// <summary>
        /// The Top getters are read by id below the matching total; with two pose keys, the test
        /// line 'pose_key 1 40' gives 40 for id 1.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetPoseKeyTotal( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetPoseKeyTop( void* handle, int id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetFaceKeyTotal( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetFaceKeyTop( void* handle, int id );

        /// <summary>
        /// An sbyte* return gets no marshaling: no managed string is built and nothing is freed.
        /// The caller reads the bytes and picks the encoding (the tests use ASCII), and the label
        /// and alias name stubs work the same way.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern sbyte* MXViewCabinetGetFaceKeyName( void* handle, int id );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetLabelTotal( void* handle, int is_merge );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern sbyte* MXViewCabinetGetLabelString( void* handle, int id, int is_merge );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetLabelFrameTop( void* handle, int id, int is_merge );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetLabelFrameEnd( void* handle, int id, int is_merge );

        /// <summary>
        /// Body, hair, face and accessory each form a parallel group queried by parts_number below
        /// its count. The test line 'body 0 2 64 10 red coat' reads back as index 2, thumbnail size
        /// 64, order weight 10 and alias 'red coat'.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetBodyIndex( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetHairIndex( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetFaceIndex( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetAccessoryIndex( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetCharacterHeight( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetBodyCount( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetHairCount( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetFaceCount( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetAccessoryCount( void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern sbyte* MXViewCabinetGetBodyAliasName( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern sbyte* MXViewCabinetGetHairAliasName( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern sbyte* MXViewCabinetGetFaceAliasName( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern sbyte* MXViewCabinetGetAccessoryAliasName( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetBodyThumbnailSize( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetHairThumbnailSize( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetFaceThumbnailSize( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetAccessoryThumbnailSize( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetBodyOrderWeight( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetHairOrderWeight( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern int MXViewCabinetGetFaceOrderWeight( void* handle, int parts_number );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern bool MXViewCabinetGetAccessoryIsShow( void* handle, int parts_number );

        /// <summary>
        /// After this call the tests read frame 0 again for a score that draws had moved to 2.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewMakeSimpleProject();

        /// <summary>
        /// Forwards one window message. The two void* parameters are pointer-sized like WPARAM and
        /// LPARAM, and the void return hands no message result back.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewWindowProc( void* hwnd, int message, void* wparam, void* lparam );

        /// <summary>
        /// The bool parameter is marshaled as a 4-byte BOOL; three Draw(true) calls take a
        /// Normal-mode score from 0 to 3 in the tests.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewDraw( bool is_loaded );

        /// <summary>
        /// The tests expect one call each of DrawHwnd, PlayerDraw, Draw(false) and DrawHwndPreview,
        /// all after MakeSimpleProject, to leave score 5 at frame 2.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewDrawHwnd( bool is_loaded, void* hwnd, int sx, int sy, int dx, int dy, int w, int h );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void MXViewDrawHwndPreview( bool is_loaded, void* hwnd, int sx, int sy, int dx, int dy, int w, int h );

        /// <summary>
        /// Takes the instance and the handle together; the lifecycle test calls it after
        /// MXViewRelease and only checks that it returns.
        /// </summary>
        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void PlayerInitialize( void* instance, void* handle );

        [DllImport( "MXViewManager.dll", CallingConvention = CallingConvention.StdCall )]
        internal static extern void PlayerDraw( bool is_loaded );
    }
}
