using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for an Entity parameter for ray tracing until circle
/// </summary>
public class EntityParameters
{
    // GameObject of gameObject source, set to null is gameObject not active
    public GameObject gameobjectLinked;
    public Vector3 position;
    public Vector3 orientation;
    public EntityType type;
    public List<Vector3> points;
    public List<Vector3> pointsCircle;

    /// <summary>
        /// Default constructor for EntityParameters
        /// </summary>
    /// <param name="position">Position of entity</param>
        /// <param name="orientation">Orientation of point</param>
        /// <param name="type">Type of the entity</param>
        /// <param name="points">List of point position of the current entity</param>
        /// <param name="gameobjectLinked">The matching gameobject of the entity</param>
        public EntityParameters(GameObject gameobjectLinked, Vector3 position, Vector3 orientation, EntityType type, List<Vector3> points, List<Vector3> pointsCircle = null)
        {
            this.gameobjectLinked = gameobjectLinked;
            this.position = position;
            this.orientation = orientation;
            this.type = type;
            this.points = points;
            this.pointsCircle = pointsCircle;
        }

        public EntityParameters()
        {
        }

        /// <summary>
        /// Get the Radius of an entity depending the edge points distance of the center (medium)
        /// </summary>
        public float GetRadius()
        {
            float dist = 0f;
            if (points.Count > 0)
            {
                var distFromCenter = new List<float>();
                foreach (var point in points)
                {
                    // Points are in the linked object's local space and are converted to world
                    // space before measuring from position, which is a world point.
                    distFromCenter.Add(Vector3.Distance(gameobjectLinked.transform.TransformPoint(point), position));
                }

                // The median keeps a few stray edge points from skewing the radius; points and
                // gameobjectLinked must be non-null.
                dist = points.Count == 0 ? 0f : Utils.Median(distFromCenter);
            }

            return dist;
        }

        /// <summary>
        /// Get the distance of the current edge
        /// </summary>
        public float GetApproximateCurveDistance()
        {
            float dist = 0f;
            if (points.Count > 0)
            {
                for (int i = 1; i < points.Count; i++)
                {
                    // Sum of segment lengths between consecutive local points; one point gives 0.
                    dist += Vector3.Distance(points[i - 1], points[i]);
                }
            }

            return dist;
        }

        /// <summary>
        /// Get the opposite point of the entity (point the more far from the first point)
        /// </summary>
        public Vector3 GetCurveOppositePoint()
        {
            float furtherDist = 0f;
            // Throws if points is empty; with one point that point is returned.
            Vector3 furtherPoint = points[0];

            for (int i = 1; i < points.Count; i++)
            {
                if (Vector3.Distance(points[0], points[i]) > furtherDist)
                {
                    furtherDist = Vector3.Distance(points[0], points[i]);
                    furtherPoint = points[i];
                }
            }

            return furtherPoint;
        }
}
