/* Small working replacement for the native EXAudioManager.dll. Opening and decoding an MP3 are real,
   handed on to libmpg123; there is no sound device here, so waveOut plays by the clock. */
#include <mpg123.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define HANDLES 16

static struct mp3 {
    short *pcm;
    size_t frames;
    int channels, rate, kbps, ms, volume, playing;
    double from, since; /* ms played until since, the clock's ms when play began */
} *mp3s[HANDLES], none;

static struct mp3 *get( unsigned handle ) { return handle - 1 < HANDLES && mp3s[handle - 1] ? mp3s[handle - 1] : &none; }

static double now( void )
{
    struct timespec t;
    clock_gettime( CLOCK_MONOTONIC, &t );
    return t.tv_sec * 1000.0 + t.tv_nsec / 1e6;
}

unsigned EXAudioOpenMp3( const char *filename, unsigned timeout )
{
    struct mp3 m = { NULL, 0 };
    struct mpg123_frameinfo info;
    mpg123_handle *mh;
    long rate;
    int encoding, err, slot;
    size_t size = 0, done;

    for( slot = 0; slot < HANDLES && mp3s[slot]; slot++ );
    mpg123_init();
    if( slot == HANDLES || !( mh = mpg123_new( NULL, NULL ) ) ) return 0;
    mpg123_param( mh, MPG123_ADD_FLAGS, MPG123_QUIET, 0 );
    if( mpg123_open( mh, filename ) == MPG123_OK && mpg123_getformat( mh, &rate, &m.channels, &encoding ) == MPG123_OK ) {
        mpg123_format_none( mh );
        mpg123_format( mh, rate, m.channels, MPG123_ENC_SIGNED_16 );
        mpg123_info( mh, &info );
        m.rate = rate;
        m.kbps = info.bitrate;
        do {
            m.pcm = realloc( m.pcm, size + 65536 );
            err = mpg123_read( mh, (unsigned char *)m.pcm + size, 65536, &done );
            size += done;
        } while( err == MPG123_OK || err == MPG123_NEW_FORMAT );
    }
    mpg123_delete( mh );
    m.frames = m.channels ? size / 2 / m.channels : 0;
    if( !m.frames ) {
        free( m.pcm );
        return 0;
    }
    m.ms = m.frames * 1000 / m.rate;
    m.volume = 100;
    mp3s[slot] = malloc( sizeof m );
    *mp3s[slot] = m;
    return slot + 1;
}

void EXAudioCloseMp3( unsigned handle )
{
    struct mp3 *m = get( handle );

    if( m == &none ) return;
    free( m->pcm );
    free( m );
    mp3s[handle - 1] = NULL;
}

int EXAudioGetMp3Channels( unsigned handle ) { return get( handle )->channels; }
int EXAudioGetMp3SamplingRate( unsigned handle ) { return get( handle )->rate; }
int EXAudioGetMp3BitRate( unsigned handle ) { return get( handle )->kbps; }
int EXAudioGetMp3PlayTime( unsigned handle ) { return get( handle )->ms; }
unsigned EXAudioGetMp3DecodeLength( unsigned handle ) { return get( handle )->frames * get( handle )->channels * 2; }
unsigned EXAudioGet1KHzMp3DecodeLength( unsigned handle ) { return get( handle )->ms * get( handle )->channels * 2; }

int EXAudioDecodeMp3( unsigned handle, void *buffer, unsigned size )
{
    unsigned length = EXAudioGetMp3DecodeLength( handle );

    if( size < length ) length = size;
    memcpy( buffer, get( handle )->pcm, length );
    return length;
}

/* each output frame is the mean of the input frames in its millisecond */
int EXAudioDecode1KHzMp3( unsigned handle, void *buffer, unsigned size )
{
    struct mp3 *m = get( handle );
    short *out = buffer;
    size_t t;

    for( t = 0; t < (size_t)m->ms && ( t + 1 ) * m->channels * 2 <= size; t++ ) {
        size_t top = ( t * m->rate + 999 ) / 1000, end = ( ( t + 1 ) * m->rate + 999 ) / 1000;
        for( int c = 0; c < m->channels; c++ ) {
            long sum = 0;
            for( size_t i = top; i < end; i++ ) sum += m->pcm[i * m->channels + c];
            out[t * m->channels + c] = end > top ? sum / (long)( end - top ) : 0;
        }
    }
    return t * m->channels * 2;
}

int EXAudioWaveOutGetPosition( unsigned handle )
{
    struct mp3 *m = get( handle );
    double ms = m->from + ( m->playing ? now() - m->since : 0 );

    return ms < m->ms ? (int)ms : m->ms;
}

void EXAudioWaveOutPlay( unsigned handle ) { struct mp3 *m = get( handle ); if( !m->playing ) m->since = now(); m->playing = 1; }
void EXAudioWaveOutPause( unsigned handle ) { struct mp3 *m = get( handle ); m->from = EXAudioWaveOutGetPosition( handle ); m->playing = 0; }
void EXAudioWaveOutStop( unsigned handle ) { struct mp3 *m = get( handle ); m->from = 0; m->playing = 0; }
void EXAudioWaveOutSetPosition( unsigned handle, int ms ) { struct mp3 *m = get( handle ); m->from = ms; m->since = now(); }
void EXAudioWaveOutOpen( unsigned handle ) { EXAudioWaveOutStop( handle ); }
void EXAudioWaveOutClose( unsigned handle ) { EXAudioWaveOutStop( handle ); }
int EXAudioWaveOutGetDuration( unsigned handle ) { return get( handle )->ms; }
int EXAudioWaveOutGetVolume( unsigned handle ) { return get( handle )->volume; }
void EXAudioWaveOutSetVolume( unsigned handle, int volume ) { get( handle )->volume = volume; }
