// Stand-in for the render pipeline's Volume framework and URP post-processing overrides (renderer):
// no image is processed; profiles keep their overrides and the values set on them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }

    public abstract class VolumeParameter
    {
        [SerializeField] protected bool m_OverrideState;

        public virtual bool overrideState { get { return m_OverrideState; } set { m_OverrideState = value; } }

        internal VolumeParameter Copy() { return (VolumeParameter)MemberwiseClone(); }
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        [SerializeField] protected T m_Value;

        public VolumeParameter() { }

        protected VolumeParameter(T value, bool overrideState)
        {
            m_Value = value;
            m_OverrideState = overrideState;
        }

        public virtual T value { get { return m_Value; } set { m_Value = value; } }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class MinFloatParameter : FloatParameter
    {
        public float min;

        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { this.min = min; }

        public override float value { get { return m_Value; } set { m_Value = Mathf.Max(value, min); } }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
        }

        public override float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, min, max); } }
    }

    public class ColorParameter : VolumeParameter<Color>
    {
        public ColorParameter(Color value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class VolumeComponent : ScriptableObject
    {
        // A copy whose parameters are its own.
        protected internal override Object CloneAsset()
        {
            var copy = (VolumeComponent)base.CloneAsset();
            for (Type t = GetType(); t != null && t != typeof(VolumeComponent); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(this) is VolumeParameter p) f.SetValue(copy, p.Copy());
            return copy;
        }
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (Has<T>()) throw new InvalidOperationException("Component already exists in the volume");
            T component = CreateInstance<T>();
            if (overrides)
            {
                foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(component) is VolumeParameter p) p.overrideState = true;
            }
            components.Add(component);
            return component;
        }

        public bool Has<T>() where T : VolumeComponent
        {
            foreach (VolumeComponent c in components) if (c is T) return true;
            return false;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                if (c is T found) { component = found; return true; }
            }
            component = null;
            return false;
        }

        // A copy whose components are its own.
        protected internal override Object CloneAsset()
        {
            var copy = (VolumeProfile)base.CloneAsset();
            copy.components = new List<VolumeComponent>();
            foreach (VolumeComponent c in components) copy.components.Add(c != null ? (VolumeComponent)c.CloneAsset() : null);
            return copy;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile sharedProfile;
        VolumeProfile m_InternalProfile;

        // This volume's own copy of the shared profile, made on first use, as Unity does.
        public VolumeProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    if (sharedProfile != null)
                    {
                        m_InternalProfile = (VolumeProfile)sharedProfile.CloneAsset();
                        m_InternalProfile.name = sharedProfile.name;
                    }
                    else m_InternalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                }
                return m_InternalProfile;
            }
            set { m_InternalProfile = value; }
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Bloom : VolumeComponent
    {
        public MinFloatParameter threshold = new MinFloatParameter(0.9f, 0f);
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
    }

    public sealed class ColorAdjustments : VolumeComponent
    {
        public ColorParameter colorFilter = new ColorParameter(Color.white);
    }

    public sealed class DepthOfField : VolumeComponent
    {
        public ClampedFloatParameter gaussianMaxRadius = new ClampedFloatParameter(1f, 0.5f, 1.5f);
    }

    public sealed class FilmGrain : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
