// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T>, whose listeners stand for the
// inspector's persistent calls and are copied with the component by Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<Action> calls = new List<Action>();

        public void AddListener(Action call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    [Serializable]
    public class UnityEvent<T>
    {
        [SerializeField] List<Action<T>> calls = new List<Action<T>>();

        public void AddListener(Action<T> call) => calls.Add(call);
        public void Invoke(T argument) => calls.ToList().ForEach(call => call(argument));
    }
}
