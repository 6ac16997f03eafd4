/*
 * Exposes the native audio library's MP3 and playback functions to managed code as public static
 * methods, each forwarding to a private P/Invoke declaration. OpenMp3 is the only method that
 * produces a handle; each other method takes a uint handle and passes it to the library unchanged,
 * so any state behind that handle lives on the native side. The only managed work is turning the
 * file name into a null-terminated byte string and pinning managed arrays so the library can read
 * or write them through raw pointers.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace EXAudioManagerWrapper
{
    /// <summary>
    /// The class holds no fields, and no method checks its arguments or validates a handle before
    /// calling into the library.
    /// </summary>
    public class EXAudio
    {
        /// <summary>
        /// Each entry point is bound by its exact exported name with the stdcall convention, and
        /// the DLL is loaded on the first call. A missing DLL or export surfaces then as
        /// DllNotFoundException or EntryPointNotFoundException, not at startup.
        /// </summary>
        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioOpenMp3", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe uint EXAudioOpenMp3(byte* filename, uint timeout);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioCloseMp3", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioCloseMp3(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioGetMp3Channels", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioGetMp3Channels(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioGetMp3SamplingRate", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioGetMp3SamplingRate(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioGetMp3BitRate", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioGetMp3BitRate(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioGetMp3PlayTime", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioGetMp3PlayTime(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioGetMp3DecodeLength", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe uint EXAudioGetMp3DecodeLength(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioGet1KHzMp3DecodeLength", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe uint EXAudioGet1KHzMp3DecodeLength(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioDecodeMp3", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioDecodeMp3(uint handle, void* pBuffer, uint uBuffSize);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioDecode1KHzMp3", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioDecode1KHzMp3(uint handle, void* pBuffer, uint uBuffSize);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioEncryptMp3", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioEncryptMp3(byte* src);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioDecryptMp3", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioDecryptMp3(byte* dest);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutOpen", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioWaveOutOpen(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutClose", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioWaveOutClose(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutPlay", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioWaveOutPlay(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutPause", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioWaveOutPause(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutStop", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioWaveOutStop(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutGetDuration", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioWaveOutGetDuration(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutGetPosition", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioWaveOutGetPosition(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutSetPosition", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioWaveOutSetPosition(uint handle, int ms);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutGetVolume", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe int EXAudioWaveOutGetVolume(uint handle);

        [DllImport("EXAudioManager.dll", EntryPoint = "EXAudioWaveOutSetVolume", CallingConvention = CallingConvention.StdCall)]
        extern static unsafe void EXAudioWaveOutSetVolume(uint handle, int volume);

        public static unsafe uint OpenMp3(string filename, uint timeout)
        {
            // Encoding.Default is platform-dependent, so characters it cannot encode may not reach
            // the library as written. The appended "\0" supplies the terminator the native side
            // needs to find the end of a raw byte pointer, since the byte array carries no length
            // of its own.
            byte[] name = Encoding.Default.GetBytes(filename + "\0");
            // Pinning keeps the garbage collector from moving the array while the library reads
            // it. The pin ends when this block exits, so the pointer is valid only for the
            // duration of the call.
            fixed (byte* p = name)
            {
                // The returned handle is passed back as is, with no check of its value.
                return EXAudioOpenMp3(p, timeout);
            }
        }

        /// <summary>
        /// The handle is forwarded unchanged.
        /// </summary>
        public static unsafe void CloseMp3(uint handle)
        {
            EXAudioCloseMp3(handle);
        }

        public static unsafe int GetMp3Channels(uint handle)
        {
            return EXAudioGetMp3Channels(handle);
        }

        public static unsafe int GetMp3SamplingRate(uint handle)
        {
            return EXAudioGetMp3SamplingRate(handle);
        }

        public static unsafe int GetMp3BitRate(uint handle)
        {
            return EXAudioGetMp3BitRate(handle);
        }

        public static unsafe int GetMp3PlayTime(uint handle)
        {
            return EXAudioGetMp3PlayTime(handle);
        }

        public static unsafe uint GetMp3DecodeLength(uint handle)
        {
            return EXAudioGetMp3DecodeLength(handle);
        }

        public static unsafe uint Get1KHzMp3DecodeLength(uint handle)
        {
            return EXAudioGet1KHzMp3DecodeLength(handle);
        }

        /// <summary>
        /// The buffer length is passed alongside the pointer so the native side gets a size for the
        /// region it receives. For a 4096-byte array, uBuffSize is 4096.
        /// </summary>
        public static unsafe int DecodeMp3(uint handle, byte[] buffer)
        {
            // For an empty array, fixed yields a null pointer and the size passed is 0. For a null
            // array, p is also null, but the buffer.Length read in the next line then throws
            // NullReferenceException before the library is called.
            fixed (byte* p = buffer)
            {
                // The int returned by the library is handed to the caller unchanged.
                return EXAudioDecodeMp3(handle, p, (uint)buffer.Length);
            }
        }

        /// <summary>
        /// Pins the buffer the same way as DecodeMp3 but calls the separate 1KHz decode entry
        /// point, so the same null and empty cases apply.
        /// </summary>
        public static unsafe int Decode1KHzMp3(uint handle, byte[] buffer)
        {
            fixed (byte* p = buffer)
            {
                return EXAudioDecode1KHzMp3(handle, p, (uint)buffer.Length);
            }
        }

        /// <summary>
        /// The open, close, play, pause and stop wrappers below each forward only the handle and
        /// return nothing, so callers get no status from them.
        /// </summary>
        public static unsafe void WaveOutOpen(uint handle)
        {
            EXAudioWaveOutOpen(handle);
        }

        public static unsafe void WaveOutClose(uint handle)
        {
            EXAudioWaveOutClose(handle);
        }

        public static unsafe void WaveOutPlay(uint handle)
        {
            EXAudioWaveOutPlay(handle);
        }

        public static unsafe void WaveOutPause(uint handle)
        {
            EXAudioWaveOutPause(handle);
        }

        public static unsafe void WaveOutStop(uint handle)
        {
            EXAudioWaveOutStop(handle);
        }

        /// <summary>
        /// The int from the library is returned with no conversion.
        /// </summary>
        public static unsafe int WaveOutGetDuration(uint handle)
        {
            return EXAudioWaveOutGetDuration(handle);
        }

        public static unsafe int WaveOutGetPosition(uint handle)
        {
            return EXAudioWaveOutGetPosition(handle);
        }

        /// <summary>
        /// The ms value is forwarded without clamping, so negative values or values past the
        /// duration reach the library as given.
        /// </summary>
        public static unsafe void WaveOutSetPosition(uint handle, int ms)
        {
            EXAudioWaveOutSetPosition(handle, ms);
        }

        public static unsafe int WaveOutGetVolume(uint handle)
        {
            return EXAudioWaveOutGetVolume(handle);
        }

        /// <summary>
        /// The volume is passed straight through with no range check.
        /// </summary>
        public static unsafe void WaveOutSetVolume(uint handle, int volume)
        {
            EXAudioWaveOutSetVolume(handle, volume);
        }
    }
}
