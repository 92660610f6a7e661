// Plain stand-ins for the screen's parts that src/ calls: Unity UI's Image, TextMesh Pro's text and
// Cinemachine's target group and impulse source. Nothing is drawn; each keeps what it would show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

namespace Cinemachine
{
    public class CinemachineTargetGroup : Behaviour
    {
        /// <summary>The transforms the camera keeps in view; nothing here weighs them.</summary>
        public List<Transform> members = new List<Transform>();

        public void AddMember(Transform t, float weight, float radius) => members.Add(t);
        public void RemoveMember(Transform t) => members.Remove(t);
    }

    [Serializable]
    public class CinemachineImpulseDefinition
    {
        [Serializable]
        public class EnvelopeDefinition
        {
            public float m_SustainTime;
        }

        public float m_AmplitudeGain = 1;
        public EnvelopeDefinition m_TimeEnvelope = new EnvelopeDefinition();
    }

    public class CinemachineImpulseSource : Behaviour
    {
        public CinemachineImpulseDefinition m_ImpulseDefinition = new CinemachineImpulseDefinition();

        /// <summary>Every impulse sent, with its gain and length: the shakes the camera would play.</summary>
        public readonly List<(float gain, float length)> impulses = new List<(float, float)>();

        public void GenerateImpulse() =>
            impulses.Add((m_ImpulseDefinition.m_AmplitudeGain, m_ImpulseDefinition.m_TimeEnvelope.m_SustainTime));
    }
}
