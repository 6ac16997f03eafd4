/*
 * xUnit tests that drive MXView and MXPlayer with literal values and check what the native view
 * DLL returns. The DLL's player state is global, so the frame tests call MakeSimpleProject first
 * to start from frame 0, and xUnit runs the tests of one class one after another. Cabinets are
 * ANSI copies of text made with Marshal.StringToHGlobalAnsi and freed at the end of each test.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using MXViewManagerWrapper;
using Xunit;

public class MXViewTests
{
    /// <summary>
    /// Each line is a keyword followed by numbers and sometimes a name, and the assertions read
    /// those numbers back; for example, 'face 1 5 16 31 long' gives index 5, thumbnail size 16,
    /// order weight 31 and alias 'long'.
    /// </summary>
    const string Character = "meta_score 1\nstandard_bone 1\nbone_track 3 7\ntexture_pixels 65536\n" +
        "root_position 1 2.5\nroot_rotation 2 -0.5\nroot_scaling 0 1.25\npose_key 0 10\npose_key 1 40\n" +
        "face_key 0 5 smile\nlabel 0 0 29 walk\nlabel 1 30 59 run\ncharacter_height 160\n" +
        "body 0 2 64 10 red coat\nhair 0 1 32 20 bob\nface 0 4 16 30 round\nface 1 5 16 31 long\naccessory 0 3 8 1 hat\n";

    /// <summary>
    /// Names come back as raw bytes, and ASCII covers every name in Character.
    /// </summary>
    static string Text( byte[] bytes ) => Encoding.ASCII.GetString( bytes );

    [Fact]
    public void SetsUpAndTearsDown()
    {
        // A zero instance is expected to fail with -1, and a nonzero one to succeed with 0.
        Assert.Equal( -1, MXView.Initialize( IntPtr.Zero ) );
        Assert.Equal( 0, MXView.Initialize( (IntPtr)1 ) );
        MXView.CreatePlayer( (IntPtr)2 );
        Assert.False( MXView.IsDeviceLost() );
        MXView.ReleasePlayer();
        MXView.Release();
        // Runs after Release without a new Initialize, and passes as long as it returns without
        // throwing.
        MXPlayer.PlayerInit( (IntPtr)1, (IntPtr)2 );
    }

    [Fact]
    public void KeepsKeyframesPerScoreTrackFrameAndChannel()
    {
        MXView.PlayerSetPosX( 1, 2, 3, 1.5f );
        MXView.PlayerSetPosY( 1, 2, 3, 2.5f );
        MXView.PlayerSetPosZ( 1, 2, 3, 3.5f );
        MXView.PlayerSetRotX( 1, 2, 3, 4.5f );
        MXView.PlayerSetRotY( 1, 2, 3, 5.5f );
        MXView.PlayerSetRotZ( 1, 2, 3, 6.5f );
        // A second SetPosX on the same key overwrites that channel only, so PosX reads 7.5 while
        // the other five keep their values.
        MXView.PlayerSetPosX( 1, 2, 3, 7.5f );
        Assert.Equal( new[] { 7.5f, 2.5f, 3.5f, 4.5f, 5.5f, 6.5f }, new[] { MXView.PlayerGetPosX( 1, 2, 3 ), MXView.PlayerGetPosY( 1, 2, 3 ),
            MXView.PlayerGetPosZ( 1, 2, 3 ), MXView.PlayerGetRotX( 1, 2, 3 ), MXView.PlayerGetRotY( 1, 2, 3 ), MXView.PlayerGetRotZ( 1, 2, 3 ) } );
        // A key never set reads 0, whether it differs in frame (4) or in score (2).
        Assert.Equal( 0f, MXView.PlayerGetPosX( 1, 2, 4 ) );
        Assert.Equal( 0f, MXView.PlayerGetPosX( 2, 2, 3 ) );
    }

    [Fact]
    public void PlayControlModesMoveTheFrame()
    {
        int[] frames = new int[4];
        MXView.MakeSimpleProject();
        // Each of score ids 0 to 3 gets its own mode. Loop starts score 0 at its top, 10, and
        // after three draws it has gone 11, 12 and back to 10, while Normal counts 0, 1, 2, 3.
        MXView.SetPlayControlModeLoop( 0, 10, 12 );
        MXView.SetPlayControlModeOnce( 1, 5, 6 );
        MXView.SetPlayControlModeSkip( 2, 2, 8 );
        MXView.SetPlayControlModeNormal( 3 );
        Assert.Equal( 10, MXView.PlayerGetCurrentFrame( 0 ) );
        for( int n = 0; n < 3; n++ ) {
            MXView.Draw( true );
        }
        for( int id = 0; id < 4; id++ ) {
            frames[id] = MXView.PlayerGetCurrentFrame( id );
        }
        Assert.Equal( new[] { 10, 6, 9, 3 }, frames );
    }

    [Fact]
    public void OnlyLoadedDrawsAdvance()
    {
        // Starts at frame 0; of the four draws below, only two move score 5, so it ends at 2, and
        // a second MakeSimpleProject puts it back to 0.
        MXView.MakeSimpleProject();
        MXView.DrawHwnd( true, (IntPtr)1, 0, 0, 0, 0, 640, 480 );
        MXPlayer.PlayerDraw( true );
        MXView.Draw( false );
        MXView.DrawHwndPreview( true, (IntPtr)1, 0, 0, 0, 0, 640, 480 );
        Assert.Equal( 2, MXView.PlayerGetCurrentFrame( 5 ) );
        MXView.MakeSimpleProject();
        Assert.Equal( 0, MXView.PlayerGetCurrentFrame( 5 ) );
    }

    [Fact]
    public void ReadsACabinetsScore()
    {
        IntPtr cabinet = Marshal.StringToHGlobalAnsi( Character );
        IntPtr other = Marshal.StringToHGlobalAnsi( "label 0 60 89 jump\n" );
        Assert.True( MXView.CabinetIsMetaScore( cabinet ) && MXView.CabinetIsStandardBone( cabinet ) );
        // other has only a label line, so it is not a meta score.
        Assert.False( MXView.CabinetIsMetaScore( other ) );
        Assert.Equal( 7, MXView.CabinetStandardBoneToTrack( cabinet, 3 ) );
        Assert.Equal( 65536, MXView.CabinetGetTotalTexturePixels( cabinet ) );
        Assert.Equal( new[] { 2.5f, -0.5f, 1.25f }, new[] { MXView.CabinetGetRootPosition( cabinet, 1 ),
            MXView.CabinetGetRootRotation( cabinet, 2 ), MXView.CabinetGetRootScaling( cabinet, 0 ) } );
        Assert.Equal( 2, MXView.CabinetGetPoseKeyTotal( cabinet ) );
        Assert.Equal( 40, MXView.CabinetGetPoseKeyTop( cabinet, 1 ) );
        Assert.Equal( 1, MXView.CabinetGetFaceKeyTotal( cabinet ) );
        Assert.Equal( 5, MXView.CabinetGetFaceKeyTop( cabinet, 0 ) );
        Assert.Equal( "smile", Text( MXView.CabinetGetFaceKeyName( cabinet, 0 ) ) );

        // Adds other's one label as index 2 of the merged view only. With is_merge false the total
        // stays 2, and index 2 yields an empty name and end frame 0.
        Assert.Equal( 1, MXView.CabinetMergeScore( cabinet, other ) );
        Assert.Equal( 2, MXView.CabinetGetLabelTotal( cabinet, false ) );
        Assert.Equal( 3, MXView.CabinetGetLabelTotal( cabinet, true ) );
        Assert.Equal( "run", Text( MXView.CabinetGetLabelString( cabinet, 1, true ) ) );
        Assert.Equal( "jump", Text( MXView.CabinetGetLabelString( cabinet, 2, true ) ) );
        Assert.Equal( new[] { 60, 89 }, new[] { MXView.CabinetGetLabelFrameTop( cabinet, 2, true ), MXView.CabinetGetLabelFrameEnd( cabinet, 2, true ) } );
        Assert.Empty( MXView.CabinetGetLabelString( cabinet, 2, false ) );
        Assert.Equal( 0, MXView.CabinetGetLabelFrameEnd( cabinet, 2, false ) );
        // Releasing the merged-in cabinet drops its label from cabinet's merged view; both text
        // buffers are freed only after that.
        MXView.ReleaseCabinet( other );
        Assert.Equal( 2, MXView.CabinetGetLabelTotal( cabinet, true ) );
        Marshal.FreeHGlobal( other );
        Marshal.FreeHGlobal( cabinet );
    }

    [Fact]
    public void ReadsACabinetsParts()
    {
        IntPtr cabinet = Marshal.StringToHGlobalAnsi( Character );
        Assert.Equal( 160, MXView.CabinetGetCharacterHeight( cabinet ) );
        // Counts follow the number of lines per kind in Character: one body, one hair, one
        // accessory and two faces.
        Assert.Equal( new[] { 1, 1, 2, 1 }, new[] { MXView.CabinetGetBodyCount( cabinet ), MXView.CabinetGetHairCount( cabinet ),
            MXView.CabinetGetFaceCount( cabinet ), MXView.CabinetGetAccessoryCount( cabinet ) } );
        Assert.Equal( new[] { 2, 64, 10 }, new[] { MXView.CabinetGetBodyIndex( cabinet, 0 ), MXView.CabinetGetBodyThumbnailSize( cabinet, 0 ), MXView.CabinetGetBodyOrderWeight( cabinet, 0 ) } );
        Assert.Equal( new[] { 1, 32, 20 }, new[] { MXView.CabinetGetHairIndex( cabinet, 0 ), MXView.CabinetGetHairThumbnailSize( cabinet, 0 ), MXView.CabinetGetHairOrderWeight( cabinet, 0 ) } );
        Assert.Equal( new[] { 5, 16, 31 }, new[] { MXView.CabinetGetFaceIndex( cabinet, 1 ), MXView.CabinetGetFaceThumbnailSize( cabinet, 1 ), MXView.CabinetGetFaceOrderWeight( cabinet, 1 ) } );
        Assert.Equal( new[] { 3, 8 }, new[] { MXView.CabinetGetAccessoryIndex( cabinet, 0 ), MXView.CabinetGetAccessoryThumbnailSize( cabinet, 0 ) } );
        // The accessory line's third number, 1, reads back as shown.
        Assert.True( MXView.CabinetGetAccessoryIsShow( cabinet, 0 ) );
        // Everything after a line's numbers is the alias, spaces included, as in 'red coat'.
        Assert.Equal( new[] { "red coat", "bob", "long", "hat" }, new[] { Text( MXView.CabinetGetBodyAliasName( cabinet, 0 ) ),
            Text( MXView.CabinetGetHairAliasName( cabinet, 0 ) ), Text( MXView.CabinetGetFaceAliasName( cabinet, 1 ) ), Text( MXView.CabinetGetAccessoryAliasName( cabinet, 0 ) ) } );
        Marshal.FreeHGlobal( cabinet );
    }
}
