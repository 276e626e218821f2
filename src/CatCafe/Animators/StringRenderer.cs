/*
 * Draws a curved string between two points using a child LineRenderer. UpdateString raises the
 * midpoint by _arcShift to get three control points, and MakeSmoothCurve samples the Bezier curve
 * they define into the line's positions.
 */
using UnityEngine;
using CatCafe.Managers;
using Runaway.Extensions;
using System.Collections.Generic;

namespace CatCafe.Animators
{
    public class StringRenderer : MonoBehaviour
    {
        private LineRenderer _stringLineRenderer;
        private float _arcShift = 0.2f;

        private void Awake()
        {
                _stringLineRenderer = transform.SearchForNamedChild<LineRenderer>("Line");
        }

        void Start()
        {
                
        }

        public void UpdateString(Vector2 start, Vector2 end)
        {
                // New plan, just lerp between mid point and start, mid point and end and create a cool thingtjam...
                Vector2 nextPosition = new Vector2((start.x + end.x) / 2, (start.y + end.y) / 2);
                // Raising the midpoint bows the string upwards; for example, start (0,0) and end
                // (2,0) give the control point (1, 0.2).
                Vector2 midPoint = (Vector2)new Vector3(nextPosition.x, nextPosition.y + _arcShift, 0);

                Vector3[] _worldPositions = new Vector3[3] { (Vector3)start, (Vector3)midPoint, (Vector3)end };

                // Three control points at smoothness 2 are sampled into 6 evenly spaced line
                // positions.
                Vector3[] resultingCurve = MakeSmoothCurve(_worldPositions, 2f);

                _stringLineRenderer.positionCount = resultingCurve.Length;
                _stringLineRenderer.SetPositions(resultingCurve);
        }

        public void CancelStringUpdate()
        {
                StopAllCoroutines();
        }

        public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness)
        {

                List<Vector3> pointList;
                List<Vector3> newPointList;
                int points = 0;
                int SmoothAmount = 0;

                // Smoothness below 1 is raised to 1, which still gives one sample per control
                // point.
                if(smoothness < 1.0f)
                {
                        smoothness = 1.0f;
                }

                points = arrayToCurve.Length;
                // SmoothAmount counts intervals, one fewer than samples. For example, 3 points at
                // smoothness 2 give 5 intervals and 6 samples from t=0 to t=1.
                SmoothAmount = points * Mathf.RoundToInt(smoothness) - 1;
                newPointList = new List<Vector3>(SmoothAmount);

                float PointIndex = 0.0f;

                for(int pointInTimeOnCurve = 0; pointInTimeOnCurve < SmoothAmount + 1; pointInTimeOnCurve++)
                {
                        // InverseLerp maps the sample index to t in the range 0 to 1; when
                        // SmoothAmount is 0 it returns 0.
                        PointIndex = Mathf.InverseLerp(0f, SmoothAmount, pointInTimeOnCurve);
                        pointList = new List<Vector3>(arrayToCurve);
                        
                        // This is De Casteljau's method: each pass blends neighbouring points by t
                        // and shrinks the active range by one, leaving the curve point in
                        // pointList[0]. Working on a copy keeps the input array unchanged.
                        for(int j = points - 1; j > 0; j--)
                        {
                                for(int i = 0; i < j; i++)
                                {
                                        pointList[i] = (1 - PointIndex) * pointList[i] + PointIndex * pointList[i + 1];
                                }
                        }
                        newPointList.Add(pointList[0]);
                }

                return newPointList.ToArray();
        }
    }
}
