/*
 * Checks the engine's drum-circle links: which connect and disconnect calls succeed in each state,
 * how sound pulses go out when TransmitPulse is on and come back only with Echo, and how
 * call-and-response sends measures and plays back the one received. It listens on the events of
 * the private Network and Sequencer objects through App.Part, and waits on their timers with
 * App.PumpUntil. Patches are written before App starts, because the program reads them at start,
 * and HasPlayed then finds their sample values in the output.
 */
using System;
using System.Collections.Generic;
using Caxixi;
using Caxixi.Motion;
using Caxixi.Studio;
using Xunit;

namespace PuddleUI2.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Subscribes to the network's pulse event and returns a new list that collects the
        /// instrument number of each pulse it raises.
        /// </summary>
        static List<int> Received()
        {
            var received = new List<int>();
            App.Part<Network>("_CaxixiNetwork").FireNetworkPulse += (instrument, amplitude, samples) => received.Add(instrument);
            return received;
        }

        [Fact]
        public void ConnectingAndDisconnectingTellTheTruthForEachConnectionType()
        {
            using (new App())
            {
                Assert.False(App.Engine.ConnectedToDrumCircle);
                Assert.True(App.Engine.ConnectToDrumCircle());
                Assert.True(App.Engine.ConnectedToDrumCircle);
                // Only one link can be open at a time, so Bluetooth connect fails while the drum
                // circle is connected, and Bluetooth disconnect fails when Bluetooth is not the
                // open link.
                Assert.False(App.Engine.ConnectBlueTooth());
                Assert.False(App.Engine.DisconnectBlueTooth());
                Assert.True(App.Engine.ConnectedToDrumCircle);
                Assert.True(App.Engine.DisconnectFromDrumCircle());
                Assert.False(App.Engine.ConnectedToDrumCircle);

                Assert.True(App.Engine.ConnectBlueTooth());
                Assert.True(App.Engine.ConnectedToDrumCircle);
                Assert.True(App.Engine.DisconnectBlueTooth());
                Assert.False(App.Engine.ConnectedToDrumCircle);
                // Call-and-response cannot start once every link is closed.
                Assert.False(App.Engine.StartCallResponse());
            }
        }

        [Fact]
        public void WithTransmitPulseEachSoundPulseGoesOutAndComesBackOnlyWithEcho()
        {
            // The value 0x500 marks the snare patch so HasPlayed can pick it out of the output.
            App.WritePatch(InstrumentSound.eSnare, 0x500);
            using (App app = new App())
            {
                App.Engine.ConnectToDrumCircle();
                App.Engine.TransmitPulse = true;
                var received = Received();
                App.Engine.UIPulse(PulseType.ePulseTop, 2.0f, 100, DateTime.Now);
                // Without Echo, a transmitted pulse raises no network pulse event here.
                Assert.Empty(received);

                App.Engine.Echo = true;
                // Top is set to snare so the echoed pulse carries its number, and amplitude 2.0
                // with 100 samples comes back as "2 100".
                App.Engine.SetInstrumentTop((int)InstrumentSound.eSnare);
                var strength = new List<string>();
                App.Part<Network>("_CaxixiNetwork").FireNetworkPulse += (instrument, amplitude, samples) => strength.Add(amplitude + " " + samples);
                App.Engine.UIPulse(PulseType.ePulseTop, 2.0f, 100, DateTime.Now);
                Assert.Equal((int)InstrumentSound.eSnare, Assert.Single(received));
                Assert.Equal("2 100", Assert.Single(strength));
                // The echoed pulse also plays the snare patch itself.
                Assert.True(App.PumpUntil(() => App.HasPlayed(0x500)));

                App.Engine.TransmitPulse = false;
                // With TransmitPulse off nothing goes out, so the list keeps its single entry.
                App.Engine.UIPulse(PulseType.ePulseTop, 2.0f, 100, DateTime.Now);
                Assert.Single(received);
            }
        }

        [Fact]
        public void CallAndResponseSendsEachMeasureWithItsHitsAndPlaysTheReceivedOneInTheNextPeriod()
        {
            App.WritePatch(InstrumentSound.eCowbell, 0x600);
            using (App app = new App())
            {
                App.Engine.SetInstrumentBottom((int)InstrumentSound.eCowbell);
                App.Engine.ConnectToDrumCircle();
                App.Engine.Echo = true;
                // One listener collects the measures sent and the other the pulses the sequencer
                // plays back.
                var measures = new List<NetworkPulse[]>();
                App.Part<Network>("_CaxixiNetwork").FireNetworkMeasure += (measure, count, pulses) => measures.Add(pulses);
                var played = new List<int>();
                App.Part<Sequencer>("_CaxixiSequencer").FireSequencerPulse += (instrument, amplitude, samples) => played.Add(instrument);

                Assert.True(App.Engine.StartCallResponse());
                Assert.True(App.Engine.SequencerStateCallResponse());
                // The pump gives the call-and-response timer time to begin its measure before the
                // hits are made.
                App.Pump(50);
                App.Engine.UIPulse(PulseType.ePulseBottom, 2.0f, 100, DateTime.Now);
                // A second hit within the same 10 ms tick has no bit of its own in the measure.
                App.Engine.UIPulse(PulseType.ePulseTop, 2.0f, 100, DateTime.Now);
                Assert.True(App.PumpUntil(() => measures.Count > 0, 5000));
                // The measure holds one pulse, the cowbell of the bottom hit.
                Assert.Equal((byte)InstrumentSound.eCowbell, Assert.Single(measures[0])._Instrument);
                // Echo returns the measure, and the sequencer plays it in the next period, raising
                // its pulse with the cowbell and playing patch 0x600.
                Assert.True(App.PumpUntil(() => played.Count > 0, 5000));
                Assert.Equal((int)InstrumentSound.eCowbell, played[0]);
                Assert.True(App.PumpUntil(() => App.HasPlayed(0x600)));

                Assert.True(App.Engine.StopCallResponse());
                Assert.False(App.Engine.SequencerStateCallResponse());
                int sent = measures.Count;
                // No new measure appears during 300 ms, which shows that stopping also ended the
                // measure sending.
                App.Pump(300);
                Assert.Equal(sent, measures.Count);
            }
        }
    }
}
