// Stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events): only the members
// that the game's scripts and the host's scenes call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action listener) => listeners.Add(listener);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            foreach (Action listener in listeners.ToArray()) listener();
        }
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> listener) => listeners.Add(listener);
        public void Invoke(T value)
        {
            foreach (Action<T> listener in listeners.ToArray()) listener(value);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        /// <summary>
        /// Each button here owns a new Image that belongs to no object. In Unity, image is the
        /// button's target graphic and can be null.
        /// </summary>
        public Image image = new Image();
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Toggle : Behaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool value;

        // Setting a new value fires onValueChanged, as the engine's does.
        public bool isOn
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => this.value = value;
    }
}
