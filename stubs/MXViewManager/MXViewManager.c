/* Stand-in for the native character viewer MXViewManager.dll: it draws nothing.
   It keeps the keyframes and play control the wrapper sets, and answers the cabinet calls
   from the cabinet's text, one fact a line ("label <id> <top> <end> <name>", see README). */
#include <stdlib.h>
#include <string.h>

#define SCORES 16
#define KEYS 4096
#define MERGES 64

static int viewer, player, screen, picture[SCORES][3], message;
static struct { int mode, top, end, frame, blend, parts_off[2]; } plays[SCORES];
static struct { int score, track, frame, channel; float value; } keys[KEYS];
static int key_count;
static const void *merged[MERGES][2];
static int merge_count;
static char name[256];

enum { NORMAL, LOOP, ONCE, SKIP };

/* the value of one keyframe channel, added when asked; NULL when there is none */
static float *key( int score, int track, int frame, int channel, int add )
{
    for( int n = 0; n < key_count; n++ ) {
        if( keys[n].score == score && keys[n].track == track && keys[n].frame == frame && keys[n].channel == channel ) return &keys[n].value;
    }
    if( !add || key_count == KEYS ) return NULL;
    keys[key_count].score = score; keys[key_count].track = track; keys[key_count].frame = frame; keys[key_count].channel = channel;
    return &keys[key_count++].value;
}

/* field n after "<key> <id>" (after "<key>" when id < 0) in the cabinet's text, NULL when no such line;
   *total counts the lines of that key */
static const char *fact( const void *handle, const char *key, int id, int n, int *total )
{
    const char *hit = NULL;
    size_t length = strlen( key );
    char *end;

    *total = 0;
    for( const char *p = handle; p && *p; p = strchr( p, '\n' ), p = p ? p + 1 : NULL ) {
        if( strncmp( p, key, length ) || p[length] != ' ' ) continue;
        ++*total;
        if( !hit && id < 0 ) hit = p + length;
        else if( !hit && strtol( p + length, &end, 10 ) == id ) hit = end;
    }
    while( hit && n-- ) {
        hit += strspn( hit, " " );
        hit += strcspn( hit, " \n" );
    }
    return hit;
}

static int total( const void *h, const char *key ) { int t; fact( h, key, -1, 0, &t ); return t; }
static int num( const void *h, const char *key, int id, int n ) { int t; const char *p = fact( h, key, id, n, &t ); return p ? atoi( p ) : 0; }
static float real( const void *h, const char *key, int id ) { int t; const char *p = fact( h, key, id, 0, &t ); return p ? strtof( p, NULL ) : 0; }

static const char *text( const void *h, const char *key, int id, int n )
{
    int t;
    size_t length = 0;
    const char *p = fact( h, key, id, n, &t );

    if( p ) {
        p += strspn( p, " " );
        length = strcspn( p, "\r\n" );
        if( length >= sizeof name ) length = sizeof name - 1;
        memcpy( name, p, length );
    }
    name[length] = '\0';
    return name;
}

/* the cabinet that holds label id among dst's own and, with is_merge, those merged into dst; id made its own */
static const void *label_cabinet( const void *dst, int *id, int is_merge )
{
    const void *h = dst;

    for( int n = 0; is_merge && n < merge_count && *id >= total( h, "label" ); n++ ) {
        if( merged[n][0] == dst ) { *id -= total( h, "label" ); h = merged[n][1]; }
    }
    return h;
}

static void advance( void )
{
    for( int n = 0; n < SCORES; n++ ) {
        int *f = &plays[n].frame;
        if( plays[n].mode == LOOP ) *f = *f >= plays[n].end ? plays[n].top : *f + 1;
        else if( plays[n].mode == ONCE ) *f += *f < plays[n].end;
        else if( ++*f == plays[n].top && plays[n].mode == SKIP ) *f = plays[n].end;
    }
}

static void play( int id, int mode, int top, int end, int from_top )
{
    id = (unsigned)id % SCORES;
    plays[id].mode = mode; plays[id].top = top; plays[id].end = end;
    if( from_top ) plays[id].frame = top;
}

int MXViewInitialize( void *instance ) { viewer = instance != NULL; return viewer ? 0 : -1; }
void MXViewRelease( void ) { viewer = 0; }
void MXViewCreatePlayer( void *handle ) { player = 1; }
void MXViewReleasePlayer( void ) { player = 0; }
void PlayerInitialize( void *instance, void *handle ) { MXViewInitialize( instance ); MXViewCreatePlayer( handle ); }
int MXViewIsDeviceLost( void ) { return 0; }
void MXViewMakeSimpleProject( void ) { key_count = 0; memset( plays, 0, sizeof plays ); }

#define CHANNEL( n, Name ) \
    float MXViewPlayerGet##Name( int score_id, int track_id, int frame_id ) { float *v = key( score_id, track_id, frame_id, n, 0 ); return v ? *v : 0; } \
    void MXViewPlayerSet##Name( int score_id, int track_id, int frame_id, float value ) { float *v = key( score_id, track_id, frame_id, n, 1 ); if( v ) *v = value; }
CHANNEL( 0, PosX ) CHANNEL( 1, PosY ) CHANNEL( 2, PosZ ) CHANNEL( 3, RotX ) CHANNEL( 4, RotY ) CHANNEL( 5, RotZ )

int MXViewPlayerGetCurrentFrame( int score_id ) { return plays[(unsigned)score_id % SCORES].frame; }
void MXViewSetPlayControlModeNormal( int id ) { play( id, NORMAL, 0, 0, 0 ); }
void MXViewSetPlayControlModeLoop( int id, int top, int end ) { play( id, LOOP, top, end, 1 ); }
void MXViewSetPlayControlModeOnce( int id, int top, int end ) { play( id, ONCE, top, end, 1 ); }
void MXViewSetPlayControlModeSkip( int id, int top, int end ) { play( id, SKIP, top, end, 0 ); }
void MXViewSetPlayControlChangePartsOff( int id, int parts, int is_body ) { plays[(unsigned)id % SCORES].parts_off[is_body != 0] = parts; }
void MXViewSetPlayControlMotionBlend( int id ) { plays[(unsigned)id % SCORES].blend = 1; }
void MXViewSetScreenMode( int screen_mode ) { screen = screen_mode; }
void MXViewSetPictureControl( int index, int picture_id, int alpha, int is_visible ) { int *p = picture[(unsigned)index % SCORES]; p[0] = picture_id; p[1] = alpha; p[2] = is_visible; }
void MXViewWindowProc( void *hwnd, int msg, void *wparam, void *lparam ) { message = msg; }

void MXViewDraw( int is_loaded ) { if( is_loaded ) advance(); }
void MXViewDrawHwnd( int is_loaded, void *hwnd, int sx, int sy, int dx, int dy, int w, int h ) { MXViewDraw( is_loaded ); }
void MXViewDrawHwndPreview( int is_loaded, void *hwnd, int sx, int sy, int dx, int dy, int w, int h ) {}
void PlayerDraw( int is_loaded ) { MXViewDraw( is_loaded ); }

int MXViewCabinetIsMetaScore( void *handle ) { return num( handle, "meta_score", -1, 0 ) != 0; }
int MXViewCabinetIsStandardBone( void *handle ) { return num( handle, "standard_bone", -1, 0 ) != 0; }
int MXViewCabinetStandardBoneToTrack( void *handle, int bone_id ) { return num( handle, "bone_track", bone_id, 0 ); }
int MXViewCabinetGetTotalTexturePixels( void *handle ) { return num( handle, "texture_pixels", -1, 0 ); }
float MXViewCabinetGetRootPosition( void *handle, int elem_id ) { return real( handle, "root_position", elem_id ); }
float MXViewCabinetGetRootRotation( void *handle, int elem_id ) { return real( handle, "root_rotation", elem_id ); }
float MXViewCabinetGetRootScaling( void *handle, int elem_id ) { return real( handle, "root_scaling", elem_id ); }
int MXViewCabinetGetPoseKeyTotal( void *handle ) { return total( handle, "pose_key" ); }
int MXViewCabinetGetPoseKeyTop( void *handle, int id ) { return num( handle, "pose_key", id, 0 ); }
int MXViewCabinetGetFaceKeyTotal( void *handle ) { return total( handle, "face_key" ); }
int MXViewCabinetGetFaceKeyTop( void *handle, int id ) { return num( handle, "face_key", id, 0 ); }
const char *MXViewCabinetGetFaceKeyName( void *handle, int id ) { return text( handle, "face_key", id, 1 ); }
int MXViewCabinetGetCharacterHeight( void *handle ) { return num( handle, "character_height", -1, 0 ); }

int MXViewCabinetMergeScore( void *dst_handle, void *src_handle )
{
    if( merge_count < MERGES ) {
        merged[merge_count][0] = dst_handle;
        merged[merge_count++][1] = src_handle;
    }
    return total( src_handle, "label" );
}

void MXViewReleaseCabinet( void *handle )
{
    int kept = 0;

    for( int n = 0; n < merge_count; n++ ) {
        if( merged[n][0] != handle && merged[n][1] != handle ) { merged[kept][0] = merged[n][0]; merged[kept++][1] = merged[n][1]; }
    }
    merge_count = kept;
}

int MXViewCabinetGetLabelTotal( void *handle, int is_merge )
{
    int sum = total( handle, "label" );

    for( int n = 0; is_merge && n < merge_count; n++ ) {
        if( merged[n][0] == handle ) sum += total( merged[n][1], "label" );
    }
    return sum;
}

const char *MXViewCabinetGetLabelString( void *handle, int id, int is_merge ) { const void *h = label_cabinet( handle, &id, is_merge ); return text( h, "label", id, 2 ); }
int MXViewCabinetGetLabelFrameTop( void *handle, int id, int is_merge ) { const void *h = label_cabinet( handle, &id, is_merge ); return num( h, "label", id, 0 ); }
int MXViewCabinetGetLabelFrameEnd( void *handle, int id, int is_merge ) { const void *h = label_cabinet( handle, &id, is_merge ); return num( h, "label", id, 1 ); }

/* body, hair and face lines end "<order_weight> <alias>", accessory lines "<is_show> <alias>" */
#define PARTS( Name, part ) \
    int MXViewCabinetGet##Name##Count( void *handle ) { return total( handle, part ); } \
    int MXViewCabinetGet##Name##Index( void *handle, int parts_number ) { return num( handle, part, parts_number, 0 ); } \
    int MXViewCabinetGet##Name##ThumbnailSize( void *handle, int parts_number ) { return num( handle, part, parts_number, 1 ); } \
    const char *MXViewCabinetGet##Name##AliasName( void *handle, int parts_number ) { return text( handle, part, parts_number, 3 ); }
PARTS( Body, "body" ) PARTS( Hair, "hair" ) PARTS( Face, "face" ) PARTS( Accessory, "accessory" )

int MXViewCabinetGetBodyOrderWeight( void *handle, int parts_number ) { return num( handle, "body", parts_number, 2 ); }
int MXViewCabinetGetHairOrderWeight( void *handle, int parts_number ) { return num( handle, "hair", parts_number, 2 ); }
int MXViewCabinetGetFaceOrderWeight( void *handle, int parts_number ) { return num( handle, "face", parts_number, 2 ); }
int MXViewCabinetGetAccessoryIsShow( void *handle, int parts_number ) { return num( handle, "accessory", parts_number, 2 ) != 0; }
