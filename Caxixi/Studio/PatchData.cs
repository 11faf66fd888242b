/*
 * Reads and writes PCM wav files that use the canonical 44-byte header, with the fmt chunk right
 * after WAVE and the data chunk header ending at offset 44. Open closes any earlier stream, resets
 * the format fields, parses the header field by field and reads all data bytes into memory through
 * GetSamples. Writing runs Create, which writes the header with zeroed size fields, then any
 * number of AddSamples calls, then FinalizeWrite, which patches both sizes from the file length
 * and closes the file. Each failing step closes the stream and rethrows.
 */
using System;
using System.IO;

namespace Caxixi.Studio
{
	internal class PatchData
	{
        public PatchData()
        {
            Initialize();
        }

        /// <summary>
        /// Closes a stream left open, for instance after Open, which keeps its read stream open, or
        /// after a Create not followed by FinalizeWrite.
        /// </summary>
        ~PatchData()
        {
            if(_FileStream != null)
            {
                _FileStream.Close();
                _FileStream.Dispose();
                _FileStream = null;
            }
		}

		public bool Open(string iFilename)
		{
            if(_FileStream != null)
            {
                _FileStream.Close();
                _FileStream.Dispose();
                _FileStream = null;
            }
            
            // Resets the format fields to their defaults so nothing from an earlier file carries
            // into this one.
            Initialize();

			try
			{
                _FileStream = File.Open(iFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

				//Read header
				System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
				byte[] byteValue = new byte[4];
                
				// Fields are read in a fixed order, so the file must match the canonical layout: a
				// 16-byte fmt chunk and no chunk between it and data.
				_FileStream.Read(byteValue, 0, 4); //RIFF chunk id
				ascii.GetChars(byteValue, 0, 4, _Header, 0);
				_FileStream.Read(byteValue, 0, 4); //Size of the RIFF chunk to follow
				_FileStream.Read(byteValue, 0, 4); //Wave identifier
				ascii.GetChars(byteValue, 0, 4, _Wave, 0);
				_FileStream.Read(byteValue, 0, 4); //Fmt chunk id
				_FileStream.Read(byteValue, 0, 4); //Fmt chunk size
				_FileStream.Read(byteValue, 0, 2); //Audio format, 1 for PCM
				_FileStream.Read(byteValue, 2, 2); //Number of channels
				// Only the low byte of the little-endian channel count is kept, which covers
				// counts up to 255.
				_NumChannels = byteValue[2];
				_FileStream.Read(byteValue, 0, 4); //Yields sampling rate
				_SamplingRate = BitConverter.ToInt32(byteValue, 0);
				_FileStream.Read(byteValue, 0, 4); //Yields 'bytes per second' average output mode
				_BytesPerSecond = BitConverter.ToInt32(byteValue, 0);
				_FileStream.Read(byteValue, 2, 2); //Yields BytePerSample i.e. BlockAlign
				_BytesPerSample = BitConverter.ToInt16(byteValue, 2);
				_FileStream.Read(byteValue, 2, 2); //Yields BitsPerSample
				_BitsPerSample = BitConverter.ToInt16(byteValue, 2);
				_FileStream.Read(byteValue, 0, 4); //Data chunk id
				_FileStream.Read(byteValue, 0, 4); //Stream data byte count
				_DataSizeBytes = BitConverter.ToInt32(byteValue, 0);

				//Some files carry a wrong data size; take the size from the file length instead.
				if(_DataSizeBytes != (_FileStream.Length - 44))
				{
					// Example: a 1044-byte file gets 1000 data bytes, whatever the header claims.
					_DataSizeBytes = (int)(_FileStream.Length - 44);
				}

                // Counts sample values, not frames: 1000 bytes of 16-bit data give 1000 / 2 = 500.
                // A bits field below 8 makes the divisor zero, and the resulting exception closes
                // the stream and propagates.
                _NumSamplesRemaining = _DataSizeBytes / (_BitsPerSample / 8);

                // A successful Open leaves the stream open and the whole data chunk in mDataBytes.
                mDataBytes = GetSamples();
                if(mDataBytes == null)
                {
                	return false;
                }
            }
			catch(Exception e)
			{
                // Closing before rethrowing leaves no half-read file open; the format fields keep
                // whatever was read so far.
                CloseFileStream();
				throw e;
			}
			return true;
		}

        public byte[] GetSamples()
		{
            byte[] samples = null;

            // Returns null before any Open, after FinalizeWrite, or after a failure has closed the
            // stream.
            if(_FileStream == null)
            {
                return null;
            }

            try
            {
                // Seek to DATA offset
                short seekOffset = 44;
                // Always rereads from the start of the data, so repeated calls return the same
                // bytes again.
                _FileStream.Seek(seekOffset, SeekOrigin.Begin);

                // Redundant, but necessary for a cycle through file data...
                _NumSamplesRemaining = _DataSizeBytes / (_BitsPerSample / 8);

                // Read from DATA offset
                int toRead = _DataSizeBytes;
                // The buffer size follows _DataSizeBytes, which Open has already set to the file
                // length minus 44.
                samples = new byte[toRead];

                if(samples != null)
                {
                    _FileStream.Read(samples, 0, toRead);
                    _NumSamplesRemaining -= toRead;
                }
            }
            catch(Exception e)
            {
                CloseFileStream();
                samples = null;
                throw e;
            }
            return samples;
		}

        public bool Create(string iFilename, bool iStereo, int iSampleRate, short iBitsPerSample)
		{
            try
            {               
                // FileMode.Create truncates an existing file. The format fields are set from the
                // arguments here, so the header below is written from them.
                _FileStream = File.Open(iFilename, FileMode.Create);
                // Save stream params...
                if(iStereo)
                {
                    _NumChannels = 2;
                }
                else
                {
                   _NumChannels = 1;
                }
                _SamplingRate = iSampleRate;
                _BitsPerSample = iBitsPerSample;

                // BEGIN WRITE HEADER...
                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                // Each chunk id is four ASCII characters, so GetBytes yields exactly four bytes
                // and byteValue serves as a reusable four-byte scratch buffer.
                byte[] byteValue = ascii.GetBytes(_RIFFString);
                _FileStream.Write(byteValue, 0, 4);
                if(_Header == null)
                {
                    _Header = new char[4];
                }
                _RIFFString.CopyTo(0, _Header, 0, 4);

                // Zeroed placeholder for the RIFF size, which FinalizeWrite fills in at offset 4.
                Array.Clear(byteValue, 0, byteValue.GetLength(0));
                _FileStream.Write(byteValue, 0, 4);

                byteValue = ascii.GetBytes(_WaveString);
                _FileStream.Write(byteValue, 0, 4);
                if(_Wave == null)
                {
                    _Wave = new char[4];
                }
                _WaveString.CopyTo(0, _Wave, 0, 4);

                byteValue = ascii.GetBytes(_FormatString);
                _FileStream.Write(byteValue, 0, 4);

                Array.Clear(byteValue, 0, byteValue.GetLength(0));
                // fmt chunk size 16, written as a little-endian 32-bit value by setting only the
                // low byte.
                byteValue[0] = 16;
                _FileStream.Write(byteValue, 0, 4);

                Array.Clear(byteValue, 0, byteValue.GetLength(0));
                byteValue[0] = 1;
                _FileStream.Write(byteValue, 0, 2);
               
                Array.Clear(byteValue, 0, byteValue.GetLength(0));
                byteValue[0] = _NumChannels;
                _FileStream.Write(byteValue, 0, 2);

                // BitConverter uses the host byte order, so these fields match the little-endian
                // wav layout only on little-endian hosts.
                byteValue = BitConverter.GetBytes(_SamplingRate);
                _FileStream.Write(byteValue, 0, 4);

                // Block align: 16-bit stereo gives (16 / 8) * 2 = 4 bytes, so 44100 Hz gives 44100
                // * 4 = 176400 bytes per second.
                short bytesPerSample = 0;
                if(iStereo)
                {
                    bytesPerSample = (short)((_BitsPerSample / 8) * 2);
                }
                else
                {
                    bytesPerSample = (short)(_BitsPerSample / 8);
                }
                
                _BytesPerSecond = _SamplingRate * bytesPerSample;
                byteValue = BitConverter.GetBytes(_BytesPerSecond);
                _FileStream.Write(byteValue, 0, 4);
                                
                byte[] bytes = BitConverter.GetBytes(bytesPerSample);
                _FileStream.Write(bytes, 0, 2);

                bytes = BitConverter.GetBytes(_BitsPerSample);
                _FileStream.Write(bytes, 0, 2);

                byteValue = ascii.GetBytes(_DataString);
                _FileStream.Write(byteValue, 0, 4);
                
                // Zeroed data size placeholder at offset 40; the header ends at offset 44, where
                // AddSamples starts writing.
                Array.Clear(byteValue, 0, byteValue.GetLength(0));
                _FileStream.Write(byteValue, 0, 4);

                _DataSizeBytes = 0;
            }
            catch(Exception e)
            {
                CloseFileStream();
                throw e;
            }            
            return true;
		}

		public bool AddSamples(byte[] iSamples)
		{
			// Returns false without writing when given null or when no Create is in progress.
			if(iSamples == null)
			{
				return false;
			}

            if(_FileStream == null)
            {
                return false;
            }

            try
            {
                int numBytes = iSamples.GetLength(0);
                // Bytes are appended right after whatever was written last, so callers must pass
                // data already in the format given to Create.
                _FileStream.Write(iSamples, 0, numBytes);
                _DataSizeBytes += numBytes;
            }
            catch(Exception e)
            {
                CloseFileStream();
                throw e;
            }            
			return true;
		}

		public bool FinalizeWrite()
		{
            if(_FileStream == null)
            {
                return false;
            }
            
            try
            {
                // The RIFF size counts everything after its own 8-byte chunk header: a file of 44
                // + 1000 bytes gets 1036 at offset 4 and 1000 at offset 40.
                _FileStream.Seek(4, SeekOrigin.Begin);
                int lenRiff = (int)_FileStream.Length - 8;
                byte[] bytes = BitConverter.GetBytes(lenRiff);
                _FileStream.Write(bytes, 0, 4);

                // Seek to data chunk size
                _FileStream.Seek(40, SeekOrigin.Begin);
                short seekOffset = 44;
                int len = (int)(_FileStream.Length - seekOffset);
                bytes = BitConverter.GetBytes(len);
                _FileStream.Write(bytes, 0, 4);

                // The stream is closed here, so further AddSamples calls return false until the
                // next Create.
                _FileStream.Close();
                _FileStream.Dispose();
                _FileStream = null;
            }
            catch(Exception e)
            {
                CloseFileStream();
                throw e;
            }            
			return true;
		}

		public int DataSizeBytes
		{
			get{ return _DataSizeBytes; }
		}

        private void Initialize()
        {
            _FileStream = null;
            _NumSamplesRemaining = 0;

            _Header = new char[4];
            _Wave = new char[4];
            // The defaults describe 16-bit stereo at 44100 Hz, where 44100 * 2 * 2 = 176400 bytes
            // per second.
            _NumChannels = 2;
            _SamplingRate = 44100;
            _BytesPerSecond = 176400;
            _BytesPerSample = 0;
            _BitsPerSample = 16;
            _DataSizeBytes = 0;
        }

        private void CloseFileStream()
        {
            if(_FileStream != null)
            {
                _FileStream.Close();
                _FileStream.Dispose();
                _FileStream = null;
            }
        }

		private FileStream _FileStream;
		private int _NumSamplesRemaining;

		private char[] _Header;
		private char[] _Wave;

		private byte _NumChannels;
		private int _SamplingRate;
		private int _BytesPerSecond;
		private short _BytesPerSample;
		private short _BitsPerSample;

		private int _DataSizeBytes;

		//DataBytes stores the samples read from the data chunk of the wav file.
		byte[] mDataBytes;

		static string _RIFFString = "RIFF";
		static string _WaveString = "WAVE";
		static string _FormatString = "fmt ";
		static string _DataString = "data";
	}
}
