// Stand-in for the blur image effect (UnityStandardAssets.ImageEffects): holds its iterations, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    public class Blur : MonoBehaviour {
        public int iterations;
    }
}
