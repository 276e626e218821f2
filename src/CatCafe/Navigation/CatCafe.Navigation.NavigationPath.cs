/*
 * Holds an ordered list of 2D points and hands them out one at a time. Callers check HasNextPoint
 * before each GetNextPoint, which advances an internal cursor. Points can be added or removed at
 * the end, and Draw traces the path as green debug lines.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Navigation
{
    public class NavigationPath
    {
        private List<Vector2> _path=new List<Vector2>();
        private int _currentIndex;

        public NavigationPath(List<NavigationCell> path)
        {
            _currentIndex = 0;
            foreach (var cell in path)
            {
                _path.Add(cell.WorldPosition);
            }
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes made through either
        /// reference are seen by both.
        /// </summary>
        public NavigationPath(List<Vector2> path)
        {
            _currentIndex = 0;
            _path = path;
        }

        public bool HasNextPoint()
        {
            return _currentIndex < _path.Count;
        }

        /// <summary>
        /// Throws once the cursor has passed the last point. The cursor is never reset, so a path
        /// can be walked only once.
        /// </summary>
        public Vector2 GetNextPoint()
        {
            var result = _path[_currentIndex];
            _currentIndex++;
            return result;
        }

        /// <summary>
        /// Returns the last point whatever the cursor position, and throws on an empty path.
        /// </summary>
        public Vector2 PeekDestination()
        {
            return _path[_path.Count - 1];
        }

        public void AppendPoint(Vector2 point)
        {
            _path.Add(point);
        }

        public void StripLastPoint()
        {
            // Throws on an empty path.
            _path.RemoveAt(_path.Count-1);
        }

        public void Draw()
        {
            // This zero vector is never drawn, because the first point only seeds previousPoint.
            var previousPoint = new Vector2();

            for (var i = 0; i < _path.Count; i++)
            {
                var point = _path[i];
                if (i > 0)
                {
                    Debug.DrawLine(previousPoint, point, Color.green);
                }

                previousPoint = point;
            }
        }
    }
}
