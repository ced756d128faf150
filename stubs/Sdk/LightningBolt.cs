// Stand-in for the lightning bolt effect library (DigitalRuby.LightningBolt): a rendering effect,
// kept here as a plain holder of its ends and mode (ManualMode false means the bolt is striking).
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        public GameObject StartObject;
        public GameObject EndObject;
        public bool ManualMode;
    }
}
