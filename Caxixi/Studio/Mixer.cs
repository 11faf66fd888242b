/*
 * Renders a list of timed sound pulses into a 16-bit, stereo, 44100 Hz sample buffer and writes it
 * out through PatchData. The constructor loads one PatchData per sound in the SoundBank into
 * _PatchData. Mix sizes the buffer to end where the latest-ending sound ends. MixLoop uses a fixed
 * duration and wraps sounds that run past its end back to the start. Both add each patch sample by
 * sample with clipping, then create, fill and finalize the output file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Caxixi.Sound;

namespace Caxixi.Studio
{
    public class Mixer
    {
        const int _NumChannels = 2;
        const int _BitsPerSample = 16;
        const int _SamplingRateHz = 44100;
     
        /// <summary>
        /// Two bytes per sample, so one stereo frame is four bytes.
        /// </summary>
        int _BytesPerSample;
        /// <summary>
        /// Indexed by sound number minus one; sound 0 has no slot and means no sound, and a missing
        /// patch file leaves a null slot.
        /// </summary>
        PatchData[] _PatchData;

        public Mixer(SoundBank iSoundBank) 
        { 
            _BytesPerSample = _BitsPerSample / 8;

            Initialize(iSoundBank);
        }
 
        /// <summary>
        /// Pulse times are in milliseconds, as the division by 1000 in the byte calculations shows.
        /// An empty pulse list yields a zero-length buffer.
        /// </summary>
        public bool Mix(List<TimedSoundPulse> iPulseList, string oOutputFilename)
        {
            if (_PatchData == null) return false;

            bool ok = true;

            // This buffer is long enough to hold every pulse in full, so the wrapping inside
            // AddToLoop never takes effect in Mix.
            int numBytes = NumBytesInMix(iPulseList);
            byte[] dataBytes = new byte[numBytes];
            
            if (dataBytes != null)
            {
                for (int i = 0; i < iPulseList.Count; i++) AddToLoop(iPulseList[i], dataBytes);

                PatchData mixOutput = new PatchData();

                if (mixOutput != null)
                {
                    mixOutput.Create(oOutputFilename, true, _SamplingRateHz, _BitsPerSample);
                    mixOutput.AddSamples(dataBytes);
                    mixOutput.FinalizeWrite();
                    ok = true;
                }
            }

            return ok;
        }

        /// <summary>
        /// iDuration is the loop length in milliseconds, rounded up to a whole frame. Sounds that
        /// pass its end wrap round to its start.
        /// </summary>
        public bool MixLoop(List<TimedSoundPulse> iPulseList, double iDuration, string oOutputFilename)
        {
            if (_PatchData == null) return false;

            bool ok = true;

            int numBytes = NumBytes(iDuration);
            byte[] dataBytes = new byte[numBytes];

            if (dataBytes != null)
            {
                for (int i = 0; i < iPulseList.Count; i++) AddToLoop(iPulseList[i], dataBytes);

                PatchData mixOutput = new PatchData();

                if (mixOutput != null)
                {
                    mixOutput.Create(oOutputFilename, true, _SamplingRateHz, _BitsPerSample);
                    mixOutput.AddSamples(dataBytes);
                    mixOutput.FinalizeWrite();
                    ok = true;
                }
            }

            return ok;
        }

        /// <summary>
        /// Loops over sound numbers 1 through NumPatches and asks the bank for each file path. A
        /// sound whose file does not exist keeps a null slot and is skipped when mixing.
        /// </summary>
        private bool Initialize(SoundBank iSoundBank)
        {
            if (iSoundBank == null) return false;

            _PatchData = new PatchData[iSoundBank.NumPatches];
            
            if (_PatchData == null) return false;
            
            for (int i = 1; i <= iSoundBank.NumPatches; i++)
            {
                PatchData patchData = new PatchData();

                if (patchData != null)
                {
                    string patchFilename = iSoundBank.GetPatchLocation((InstrumentSound)i);
                    if (File.Exists(patchFilename))
                    {
                        patchData.Open(patchFilename);
                        _PatchData[i - 1] = patchData;
                    }
                }
            }

            return true;
            }

        /// <summary>
        /// Returns the end, in bytes, of the latest-ending sound: each pulse's start, rounded up to
        /// a frame, plus its patch length. For example, a pulse at 10 ms starts at byte 1764, so
        /// with a 20000-byte patch it ends at 21764.
        /// </summary>
        private int NumBytesInMix(List<TimedSoundPulse> iPulseList)
        {
            int numBytesInLongestPatch = 0;

            for (int i = 0; i < iPulseList.Count; i++)
            {
                int numBytes = 0;
                double time = iPulseList[i]._Time;

                // We add numBytes to the end of the file to make sure the last track is complete.
                numBytes = NumBytes(time);

                int patchIdx = iPulseList[i]._SoundPulse._Instrument;

                if (patchIdx != 0)
                {
                    int patchNum = patchIdx - 1;
                    if (_PatchData[patchNum] != null) numBytes += _PatchData[patchNum].DataSizeBytes;
                }

                if (numBytes > numBytesInLongestPatch) numBytesInLongestPatch = numBytes;
            }

            return numBytesInLongestPatch;
        }

        private int NumBytes(double iDuration)
        {
            // Example: 1.01 ms gives 1.01 × 44100 × 2 × 2 / 1000 = 178.164, which truncates to
            // 178. Since 178 % 4 is 2, the result is rounded up to 180.
            int numBytes = (int)(iDuration * _SamplingRateHz * _BytesPerSample * _NumChannels / 1000.0);

            int numBytesPerFrame = _BytesPerSample * _NumChannels;
            int numRemBytes = numBytes % numBytesPerFrame;

            if (numRemBytes != 0) numBytes += numBytesPerFrame - numRemBytes;

            return numBytes;
        }
        
        private bool Add(TimedSoundPulse iPulse, byte[] ioDataBytes)
        {
            int patchIdx = iPulse._SoundPulse._Instrument;

            if (patchIdx != 0)
            {
                int offset = (int)(iPulse._Time * _SamplingRateHz * _BytesPerSample * _NumChannels / 1000.0);
                if (offset % 2 != 0) offset--;

                int patchNum = patchIdx - 1;
                PatchData patch = _PatchData[patchNum];

                if (patch != null)
                {
                    byte[] srcBytes = patch.GetSamples();
                    int numBytes = patch.DataSizeBytes;

                    if (srcBytes != null)
                    {
                        // Mixing adds whole 16-bit samples, clipped to the sample range.
                        for (int i = 0; i + 1 < numBytes; i += 2) AddSample(srcBytes, i, ioDataBytes, offset + i);
                    }
                }
            } // End if not eNone

            return true;
        }
        
        private bool AddToLoop(TimedSoundPulse iPulse, byte[] ioDataBytes)
        {
            int patchIdx = iPulse._SoundPulse._Instrument;

            if (patchIdx != 0)
            {
                int loopLen = ioDataBytes.Length;

                // Truncated to a byte offset, then moved down to an even byte so it starts on a
                // 16-bit sample. For example, 1.005 ms gives 177.282, then 177, then 176.
                int offset = (int)(iPulse._Time * _SamplingRateHz * _BytesPerSample * _NumChannels / 1000.0);
                if (offset % 2 != 0) offset--;

                int patchNum = patchIdx - 1;
                PatchData patch = _PatchData[patchNum];

                if (patch != null)
                {
                    byte[] srcBytes = patch.GetSamples();
                    int numBytes = patch.DataSizeBytes;

                    if (srcBytes != null)
                    {
                        // Steps over whole 16-bit samples; an odd final byte in the patch is
                        // ignored.
                        for (int i = 0; i + 1 < numBytes; i += 2)
                        {
                            // Offsets are even and the loop length is a multiple of four, so
                            // modOffset is even and modOffset + 1 stays inside the buffer.
                            int modOffset = (offset + i) % loopLen;
                            AddSample(srcBytes, i, ioDataBytes, modOffset);
                        }
                    }
                }
            } // End if not eNone

            return true;
        }

        /// <summary>
        /// Adds one little-endian 16-bit sample into another, clipped to the 16-bit range.
        /// </summary>
        private static void AddSample(byte[] iSrcBytes, int iSrcIndex, byte[] ioDataBytes, int iIndex)
        {
            // Example: 30000 + 10000 = 40000 is clipped to 32767, and -30000 + -10000 is clipped
            // to -32768. The result is stored low byte first.
            int sum = BitConverter.ToInt16(ioDataBytes, iIndex) + BitConverter.ToInt16(iSrcBytes, iSrcIndex);
            sum = Math.Max(short.MinValue, Math.Min(short.MaxValue, sum));
            ioDataBytes[iIndex] = (byte)sum;
            ioDataBytes[iIndex + 1] = (byte)(sum >> 8);
        }
     }
}
