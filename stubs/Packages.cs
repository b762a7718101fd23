// Stand-in for the packages no registry serves (Cinemachine, Post Processing) and for namespaces src/ only
// imports (UnityEngine.Pool, UnityEngine.Playables), written from the callers in src/. Plain holders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public class AxisState
    {
        public float Value;
    }

    public class CinemachineFreeLook : MonoBehaviour
    {
        public AxisState m_XAxis = new AxisState();
        public AxisState m_YAxis = new AxisState();
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class FloatParameter
    {
        public float value;
        public bool overrideState;
        public void Override(float x) { overrideState = true; value = x; }
    }

    public abstract class PostProcessEffectSettings { }

    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
    }

    public sealed class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var s = new T();
            settings.Add(s);
            return s;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        PostProcessProfile m_Profile;
        public PostProcessProfile profile { get => m_Profile ?? (m_Profile = sharedProfile); set => m_Profile = value; }
    }
}

namespace UnityEngine.Pool
{
    // imported by src/ without a use; the namespace only has to exist
    public static class ObjectPoolPlaceholder { }
}

namespace UnityEngine.Playables
{
    // imported by src/ without a use; the namespace only has to exist
    public static class PlayablesPlaceholder { }
}
