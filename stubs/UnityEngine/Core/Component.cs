// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine): the lifecycle calls are
// made by the Host's frame loop, coroutines and Invoke run on its clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject ownerObject;
        public GameObject gameObject { get { return ownerObject; } internal set { ownerObject = value; } }
        public Transform transform { get { return ownerObject.transform; } }
        public override string name { get { return ownerObject != null ? ownerObject.name : base.name; } set { if (ownerObject != null) ownerObject.name = value; else base.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole game object, whereas Unity refuses
            // and logs an error telling the caller to destroy the game object instead.
            if (this is Transform) { gameObject.DestroyNow(); return; }
            Host.ComponentDestroyed(this);
        }
    }

    public partial class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!destroyed && gameObject != null && gameObject.activeInHierarchy && awoken)
                {
                    if (value) Host.Call(this, "OnEnable");
                    else Host.Call(this, "OnDisable");
                }
            }
        }
        internal void SetEnabledRaw(bool value) { isEnabled = value; }
        public bool isActiveAndEnabled { get { return !destroyed && isEnabled && gameObject.activeInHierarchy; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Host.CallByName(this, methodName, value) as IEnumerator;
            if (routine == null) return null;
            // On a destroyed or inactive object this overload returns null without logging, while
            // Unity logs the same inactive-object error as the IEnumerator overload.
            if (destroyed || !gameObject.activeInHierarchy) return null;
            return Host.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCoroutine(routine); }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) Host.StopCoroutine(c);
        }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) Host.StopCoroutine(c); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            FillSerializedDefaults(so);
            Host.CallIfDefined(so, "Awake");
            Host.CallIfDefined(so, "OnEnable");
            return so;
        }
    }
}
