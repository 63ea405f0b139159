// Stand-in for Unity's post-processing stacks: v1 (UnityEngine.PostProcessing) and v2
// (UnityEngine.Rendering.PostProcessing). Plain holders: settings are kept, nothing is drawn.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled { get; set; }
    }

    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public Color color;
            public float opacity;
        }


        public Settings settings { get; set; } = new Settings { color = Color.black, opacity = 1f };
    }

    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel
    {
    }

    public class PostProcessingProfile : Object
    {
        public VignetteModel vignette = new VignetteModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : Object
    {
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        public float weight = 1f;
        public float priority;

        // Unity hands out a per-volume copy here; this stand-in keeps the one profile.
        public PostProcessProfile profile
        {
            get { return sharedProfile; }
            set { sharedProfile = value; }
        }
    }
}
