using System.Collections.Generic;
using CatCafe.Behaviours;
using CatCafe.Navigation;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world's rules: paths on the navigation grid around obstacles, points kept in the world bounds.</summary>
    public class NavigationTests
    {
        // A 7 x 5 grid of unit cells around the origin: centres x -3..3, y -2..2, the outer ring blocked.
        static NavigationGrid Grid()
        {
            EngineHost.Reset();
            GameObject go = new GameObject("NavigationGrid");
            go.SetActive(false);
            NavigationGrid grid = go.AddComponent<NavigationGrid>();
            grid.CellSize = 1f;
            grid.GridWorldSize = new Vector2(7f, 5f);
            go.SetActive(true);
            return grid;
        }

        // An obstacle of sizeX x sizeY cells as NavigationObstacle marks it: its hitbox around its position, under its instance id.
        static void PlaceObstacle(NavigationGrid grid, Vector2 position, int sizeX, int sizeY, bool active)
        {
            grid.SetObstacleActive(new Bounds(position, new Vector2(sizeX * grid.CellSize + 0.1f, sizeY * grid.CellSize + 0.1f)), active, 42);
        }

        static List<Vector2> Points(NavigationPath path)
        {
            List<Vector2> points = new List<Vector2>();
            while (path.HasNextPoint())
            {
                points.Add(path.GetNextPoint());
            }
            return points;
        }

        [Fact]
        public void PathGoesAroundAPlacedObstacle()
        {
            NavigationGrid grid = Grid();
            Vector2 start = new Vector2(-2f, -1f);
            Vector2 target = new Vector2(2f, -1f);
            PlaceObstacle(grid, new Vector2(0f, -0.5f), 1, 2, true);    // a wall at x = 0 from y = -1 to 0, open at y = 1

            List<Vector2> points = Points(grid.FindPath(start, target));

            Assert.All(points, p => Assert.False(grid.IsBlocked(p), "path crosses blocked " + p));
            Assert.Contains(new Vector2(0f, 1f), points);
            Assert.Equal(target, points[points.Count - 1]);
        }

        [Fact]
        public void BlockedOrUnreachableTargetGivesNoPathUnlessNextBestIsAsked()
        {
            NavigationGrid grid = Grid();
            Vector2 start = new Vector2(-2f, 0f);
            Vector2 target = new Vector2(2f, 0f);
            PlaceObstacle(grid, new Vector2(0f, 0f), 1, 3, true);      // a wall across the whole inside at x = 0

            Assert.Null(grid.FindPath(start, new Vector2(0f, 0f)));
            Assert.Null(grid.FindPath(start, target));
            List<Vector2> nextBest = Points(grid.FindPath(start, target, true));
            Assert.Equal(new Vector2(-1f, 0f), nextBest[nextBest.Count - 2]);
            Assert.Equal(target, nextBest[nextBest.Count - 1]);

            // Removing the obstacle (NavigationObstacle.SetObstacleActive(false)) opens the way again.
            PlaceObstacle(grid, new Vector2(0f, 0f), 1, 3, false);
            Assert.NotNull(grid.FindPath(start, target));
        }

        [Fact]
        public void PointOutsideWorldBoundsIsClampedIn()
        {
            EngineHost.Reset();
            WorldBounds bounds = new GameObject("WorldBounds", typeof(RectTransform)).AddComponent<WorldBounds>();
            // Sized and placed as ExpansionManager does: x from -2 to 6, y from -1 to 3.
            RectTransform rect = (RectTransform)bounds.transform;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 8f);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 4f);
            rect.position = new Vector2(2f, 1f);
            Vector2 outside = new Vector2(10f, -5f);

            Vector2 clamped = bounds.GetClosestInBoundsPoint(outside);

            Assert.False(bounds.IsPointInBounds(outside));
            Assert.Equal(new Vector2(6f, -1f), clamped);
            Assert.True(bounds.IsPointInBounds(clamped));
            // A box taller than the bounds (the camera's) is centred on that axis.
            Assert.Equal(new Vector2(5f, 1f), bounds.GetClosestInBoundsPoint(outside, new Vector2(1f, 3f)));
        }
    }
}
