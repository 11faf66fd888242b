using System;
using System.Threading;
using Caxixi.Utility;
using Caxixi.Sound;
using System.Media;
using Microsoft.WindowsCE.Forms;
using System.IO;

namespace Caxixi.Studio
{
    /// <summary>
    /// Looper object
    /// </summary>
    public class Looper
    {

        /// <summary>
        /// Class constructor
        /// </summary>
        public Looper()
        {
            // Wraps a SoundPlayer. Playback runs on a worker thread that waits until _Playing is
            // cleared and then stops the sound.
            _Player = new SoundPlayer();
            _Looping = false;
            _Playing = false;
        }

        /// <summary>
        /// Load a wav from an input file
        /// </summary>
        /// <param name="iFilename"></param>
        /// <returns>true/false</returns>
        public bool Load(string iFilename)
        {
            // The player is disposed and recreated on every load. If the file is missing, the old
            // sound is already gone and false is returned.
            if (_Playing)
            {
                // this operation is not permitted while playing
                return false;
            }

            // re-instantiate the player
            if (_Player != null)
            {
                _Player.Dispose();
            }
            _Player = new SoundPlayer();
            if (_Player == null)
            {
                return false;
            }

            if (!File.Exists(iFilename))
            {
                return false;
            }

            _Player.SoundLocation = iFilename;
            _Player.Load();

            return true;
        }

        /// <summary>
        /// Play once through
        /// </summary>
        /// <returns>true/false</returns>
        public bool Play()
        {
            if (_Playing)
            {
                return false;
            }

            _Looping = false;
            return Start();
        }

        /// <summary>
        /// Play looping
        /// </summary>
        /// <returns>true/false</returns>
        public bool PlayLooping()
        {
            if (_Playing)
            {
                return false;
            }

            _Looping = true;

            return Start();
        }

        /// <summary>
        /// Stop playing
        /// </summary>
        /// <returns>true/false</returns>
        public bool Stop()
        {
            // The sound stops here, so a Load or Play that follows at once finds the player
            // silent. The worker thread notices the flag within about 100 ms and ends.
            _Playing = false;
            if (_Player != null)
            {
                _Player.Stop();
            }

            return true;
        }

        /// <summary>
        /// Start playing in a thread
        /// </summary>
        private bool Start()
        {
            if (_Player == null)
            {
                return false;
            }

            // The previous worker ends first, so two workers never drive the player.
            if (_Worker != null)
            {
                _Worker.Join();
            }

            Thread t = new Thread(new ThreadStart(PlayThreadFunction));
            if (t == null)
            {
                return false;
            }

            // The flag is set before the thread starts, so the wait loop sees true and another
            // Play or PlayLooping call is refused.
            _Playing = true;
            _Worker = t;
            t.Start();

            return true;
        }

        /// <summary>
        /// Plays in a thread
        /// </summary>
        private void PlayThreadFunction()
        {
            try
            {
                if (_Player == null)
                    return;

                // StartTime is taken on the worker thread, so it can lag the Start call.
                _StartTime = Time.Now;

                // A loop is played here one pass at a time, so a Stop that comes before the sound
                // has begun still ends it.
                if (_Looping)
                    while (_Playing) _Player.PlaySync();
                else
                    _Player.Play();

                // SoundPlayer.Play returns at once. This loop keeps the thread alive until Stop,
                // polling every 100 ms.
                while (_Playing)
                {
                    // important: release the CPU if this thread function is handing around too long
                    Thread.Sleep(100);
                }
                _Player.Stop();
            }
            catch (ThreadAbortException)
            {
                if (_Player != null)
                {
                    _Player.Stop();
                }
            }
            catch (Exception)
            {
                _Playing = false;
                if (_Player != null)
                {
                    _Player.Stop();
                }
            }
        }

        /// <summary>
        /// Start time
        /// </summary>
        public DateTime StartTime
        {
            get { return _StartTime; }
        }

        /// <summary>
        /// Whether this looper is playing
        /// </summary>
        public bool Playing
        {
            get { return _Playing; }
        }

        // data
        private SoundPlayer _Player; // SoundPlayer
        private volatile bool _Playing; // whether playing
        private Thread _Worker; // the thread that plays
        private bool _Looping; // whether looping
        private DateTime _StartTime; // start time, useful
    }
}
