/*
 * xUnit tests for the MP3 and wave-out wrapper, run against a tone.mp3 whose asserted format is
 * mono, 22050 Hz and 32 kbit/s, about 1.5 s long. They cover opening, decoding at the file's rate
 * and at 1 kHz, and play, pause, seek, stop and volume. Each test opens and closes its own handle.
 */
using System;
using System.Linq;
using System.Threading;
using EXAudioManagerWrapper;
using Xunit;

public class EXAudioTests
{
    /// <summary>
    /// Reads the buffer as consecutive 16-bit samples. The int cast before Math.Abs keeps -32768
    /// from overflowing, an odd trailing byte is ignored, and an empty buffer makes Max throw.
    /// </summary>
    static int Loudest( byte[] pcm ) => Enumerable.Range( 0, pcm.Length / 2 ).Max( n => Math.Abs( (int)BitConverter.ToInt16( pcm, n * 2 ) ) );

    [Fact]
    public void OpensAnMp3AndReadsItsFormat()
    {
        uint handle = EXAudio.OpenMp3( "tone.mp3", 1000 );
        Assert.NotEqual( 0u, handle );
        Assert.Equal( new[] { 1, 22050, 32 }, new[] { EXAudio.GetMp3Channels( handle ), EXAudio.GetMp3SamplingRate( handle ), EXAudio.GetMp3BitRate( handle ) } );
        Assert.InRange( EXAudio.GetMp3PlayTime( handle ), 1450, 1650 );
        EXAudio.CloseMp3( handle );
    }

    [Fact]
    public void OpeningAMissingFileGivesNoHandle()
    {
        Assert.Equal( 0u, EXAudio.OpenMp3( "missing.mp3", 1000 ) );
    }

    [Fact]
    public void DecodesToPcmAtItsRateAndAt1KHz()
    {
        uint handle = EXAudio.OpenMp3( "tone.mp3", 1000 );
        int playTime = EXAudio.GetMp3PlayTime( handle );
        byte[] pcm = new byte[EXAudio.GetMp3DecodeLength( handle )];
        byte[] pcm1KHz = new byte[EXAudio.Get1KHzMp3DecodeLength( handle )];
        // Mono 16-bit PCM holds 2 bytes per sample, so ms = samples*1000/22050; for example, 66150
        // bytes gives 33075 samples and 1500 ms.
        Assert.Equal( playTime, pcm.Length / 2 * 1000 / 22050 );
        Assert.Equal( pcm.Length, EXAudio.DecodeMp3( handle, pcm ) );
        Assert.InRange( Loudest( pcm ), 10000, 13000 );
        // The 1 kHz decode holds one 16-bit sample per millisecond, so 1500 ms needs 3000 bytes.
        Assert.Equal( playTime * 2, pcm1KHz.Length );
        Assert.Equal( pcm1KHz.Length, EXAudio.Decode1KHzMp3( handle, pcm1KHz ) );
        Assert.InRange( Loudest( pcm1KHz ), 3000, 10000 );
        // A short buffer is filled and its length returned, except that the 1 kHz decode takes
        // only whole samples: 11 bytes hold 5 samples, so 10 bytes are returned.
        Assert.Equal( 100, EXAudio.DecodeMp3( handle, new byte[100] ) );
        Assert.Equal( 10, EXAudio.Decode1KHzMp3( handle, new byte[11] ) );
        EXAudio.CloseMp3( handle );
    }

    [Fact]
    public void PlaysPausesStopsSeeksAndKeepsTheVolume()
    {
        uint handle = EXAudio.OpenMp3( "tone.mp3", 1000 );
        EXAudio.WaveOutOpen( handle );
        Assert.Equal( EXAudio.GetMp3PlayTime( handle ), EXAudio.WaveOutGetDuration( handle ) );
        EXAudio.WaveOutPlay( handle );
        Thread.Sleep( 200 );
        EXAudio.WaveOutPause( handle );
        int paused = EXAudio.WaveOutGetPosition( handle );
        Assert.InRange( paused, 150, 1000 );
        Thread.Sleep( 100 );
        Assert.Equal( paused, EXAudio.WaveOutGetPosition( handle ) );
        // Seeking to 1400 ms and then playing for 300 ms runs past the end, and the position is
        // expected to stop at the duration.
        EXAudio.WaveOutSetPosition( handle, 1400 );
        EXAudio.WaveOutPlay( handle );
        Thread.Sleep( 300 );
        Assert.Equal( EXAudio.WaveOutGetDuration( handle ), EXAudio.WaveOutGetPosition( handle ) );
        EXAudio.WaveOutStop( handle );
        Assert.Equal( 0, EXAudio.WaveOutGetPosition( handle ) );
        Assert.Equal( 100, EXAudio.WaveOutGetVolume( handle ) );
        EXAudio.WaveOutSetVolume( handle, 40 );
        Assert.Equal( 40, EXAudio.WaveOutGetVolume( handle ) );
        EXAudio.WaveOutClose( handle );
        EXAudio.CloseMp3( handle );
    }
}
