/*
 * Console example that opens an MP3, prints its format, decodes it and plays one second, then
 * loads a cabinet file into the view DLL. It loops the cabinet's first label over six draws and
 * lists its labels and part alias names. The audio part is skipped if the MP3 does not open, but
 * the cabinet part runs either way. Teardown mirrors setup: ReleaseCabinet, ReleasePlayer and
 * Release, and the cabinet text is freed last.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using EXAudioManagerWrapper;
using MXViewManagerWrapper;

if( args.Length != 2 ) {
    Console.WriteLine( "usage: example <file.mp3> <file.cabinet>" );
    return 1;
}

// OpenMp3 returns 0 when the file cannot be opened, so 0 is the failure value tested here.
uint mp3 = EXAudio.OpenMp3( args[0], 1000 );
if( mp3 == 0 ) {
    Console.WriteLine( $"{args[0]}: does not open as an MP3" );
}
else {
    Console.WriteLine( $"{args[0]}: {EXAudio.GetMp3Channels( mp3 )} channel(s), {EXAudio.GetMp3SamplingRate( mp3 )} Hz, {EXAudio.GetMp3BitRate( mp3 )} kbit/s, {EXAudio.GetMp3PlayTime( mp3 )} ms" );
    Console.WriteLine( $"decoded {EXAudio.DecodeMp3( mp3, new byte[EXAudio.GetMp3DecodeLength( mp3 )] )} bytes of PCM" );
    EXAudio.WaveOutOpen( mp3 );
    EXAudio.WaveOutPlay( mp3 );
    Thread.Sleep( 1000 );
    Console.WriteLine( $"played to {EXAudio.WaveOutGetPosition( mp3 )} ms" );
    EXAudio.WaveOutStop( mp3 );
    EXAudio.WaveOutClose( mp3 );
    EXAudio.CloseMp3( mp3 );
}

// Cabinet calls take a pointer to the file's text as an ANSI string, not a path, and this buffer
// is freed only after every native release.
IntPtr cabinet = Marshal.StringToHGlobalAnsi( File.ReadAllText( args[1] ) );
MXView.Initialize( Marshal.GetHINSTANCE( typeof( MXView ).Module ) );
MXView.CreatePlayer( IntPtr.Zero );
MXView.MakeSimpleProject();
MXView.PlayerSetRotY( 0, 0, 0, 90f );
Console.WriteLine( $"keyframe rotation y: {MXView.PlayerGetRotY( 0, 0, 0 )}" );
// Loops score 0 between label 0's top and end, so the six printed frames wrap back to the top once
// they pass the end.
MXView.SetPlayControlModeLoop( 0, MXView.CabinetGetLabelFrameTop( cabinet, 0, false ), MXView.CabinetGetLabelFrameEnd( cabinet, 0, false ) );
Console.Write( "looped frames:" );
for( int n = 0; n < 6; n++ ) {
    MXView.Draw( true );
    Console.Write( $" {MXView.PlayerGetCurrentFrame( 0 )}" );
}
Console.WriteLine();
for( int id = 0; id < MXView.CabinetGetLabelTotal( cabinet, false ); id++ ) {
    Console.WriteLine( $"label {id}: {Encoding.Default.GetString( MXView.CabinetGetLabelString( cabinet, id, false ) )} {MXView.CabinetGetLabelFrameTop( cabinet, id, false )}-{MXView.CabinetGetLabelFrameEnd( cabinet, id, false )}" );
}
// Pairs each part kind with its count and alias getters, so one nested loop lists all four kinds.
var parts = new (string, Func<IntPtr, int>, Func<IntPtr, int, byte[]>)[] { ( "body", MXView.CabinetGetBodyCount, MXView.CabinetGetBodyAliasName ),
    ( "hair", MXView.CabinetGetHairCount, MXView.CabinetGetHairAliasName ), ( "face", MXView.CabinetGetFaceCount, MXView.CabinetGetFaceAliasName ),
    ( "accessory", MXView.CabinetGetAccessoryCount, MXView.CabinetGetAccessoryAliasName ) };
foreach( var (kind, count, alias) in parts ) {
    for( int n = 0; n < count( cabinet ); n++ ) {
        Console.WriteLine( $"{kind} {n}: {Encoding.Default.GetString( alias( cabinet, n ) )}" );
    }
}
MXView.ReleaseCabinet( cabinet );
MXView.ReleasePlayer();
MXView.Release();
Marshal.FreeHGlobal( cabinet );
return 0;
