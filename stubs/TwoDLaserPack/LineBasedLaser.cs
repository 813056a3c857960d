// Stand-in for the 2D Laser Pack's LineBasedLaser: a straight beam drawn with a LineRenderer that strikes what it reaches at fixed intervals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TwoDLaserPack
{
    /// <summary>
    /// While on, the beam runs from this object along its up axis, up to maxLaserRaycastDistance or to the
    /// nearest collider it crosses of another object that takes the message "OnHit". Every
    /// collisionTriggerInterval seconds that object gets "OnHit" with power. Nothing is drawn: the LineRenderers keep the beam's ends and
    /// are enabled while the laser is on; the arc renderer keeps the arc's extent.
    /// </summary>
    public class LineBasedLaser : MonoBehaviour
    {
        public LineRenderer laserLineRenderer;
        public LineRenderer laserLineRendererArc;
        public float maxLaserRaycastDistance = 20f;
        public float laserArcMaxYDown;
        public float laserArcMaxYUp;
        public float collisionTriggerInterval = 0.25f;
        public int power;
        public bool laserActive = true;

        float _sinceHit;
        /// <summary>What the beam reaches now, or null.</summary>
        public Collider2D hitCollider { get; private set; }

        void Awake()
        {
            if (laserLineRenderer == null) laserLineRenderer = GetComponent<LineRenderer>();
            _sinceHit = collisionTriggerInterval;
            ApplyState();
        }

        public void SetLaserState(bool enabledStatus)
        {
            laserActive = enabledStatus;
            if (!enabledStatus) { hitCollider = null; _sinceHit = collisionTriggerInterval; }
            ApplyState();
        }

        void ApplyState()
        {
            if (laserLineRenderer != null) laserLineRenderer.enabled = laserActive;
            if (laserLineRendererArc != null) laserLineRendererArc.enabled = laserActive;
        }

        void Update()
        {
            if (!laserActive) return;
            Vector2 origin = transform.position;
            Vector2 dir = ((Vector2)transform.up).normalized;
            float length = maxLaserRaycastDistance;
            hitCollider = null;
            foreach (var c in FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || c.transform.IsChildOf(transform) || transform.IsChildOf(c.transform) || !TakesHits(c.gameObject)) continue;
                float d = Entry(origin, dir, c.bounds);
                if (d >= 0 && d < length) { length = d; hitCollider = c; }
            }
            Vector2 end = origin + dir * length;
            if (laserLineRenderer != null)
            {
                laserLineRenderer.positionCount = 2;
                laserLineRenderer.SetPosition(0, origin);
                laserLineRenderer.SetPosition(1, end);
            }
            if (laserLineRendererArc != null)
            {
                laserLineRendererArc.positionCount = 2;
                laserLineRendererArc.SetPosition(0, origin);
                laserLineRendererArc.SetPosition(1, end);
            }

            _sinceHit += Time.deltaTime;
            if (hitCollider != null && _sinceHit >= collisionTriggerInterval)
            {
                _sinceHit = 0;
                hitCollider.gameObject.SendMessage("OnHit", power, SendMessageOptions.DontRequireReceiver);
            }
        }

        static readonly Dictionary<Type, bool> _takesHits = new Dictionary<Type, bool>();
        static bool TakesHits(GameObject go)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                var t = mb.GetType();
                if (!_takesHits.TryGetValue(t, out var yes))
                    _takesHits[t] = yes = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Any(m => m.Name == "OnHit" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(int));
                if (yes) return true;
            }
            return false;
        }

        /// <summary>Distance along the ray to where it enters the box (0 if it starts inside), or -1 if it misses.</summary>
        static float Entry(Vector2 o, Vector2 d, Bounds b)
        {
            float tMin = 0, tMax = float.MaxValue;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y;
                float lo = i == 0 ? b.min.x : b.min.y, hi = i == 0 ? b.max.x : b.max.y;
                if (Math.Abs(di) < 1e-6f) { if (oi < lo || oi > hi) return -1; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1); tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return -1;
            }
            return tMin;
        }
    }
}
