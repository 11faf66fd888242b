/*
 * Signature for pod-touch notifications, carrying the pulse type of the touched pod.
 */
using Caxixi.Motion;

namespace PuddleUI2
{
    public delegate void PodEventHandler(PulseType pulseType);
}
