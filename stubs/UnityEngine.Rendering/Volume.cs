// Stand-in for the render pipeline's Volume, its profile and the URP Vignette: values only,
// nothing is rendered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            T component = CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
    }

    public class ClampedFloatParameter
    {
        public float value;

        /// <summary>
        /// min and max are ignored, so value is never clamped, unlike Unity's
        /// ClampedFloatParameter, which keeps it within that range.
        /// </summary>
        public ClampedFloatParameter(float value, float min, float max)
        {
            this.value = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
