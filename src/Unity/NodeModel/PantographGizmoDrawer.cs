/*
 * Draws editor gizmos for a planar pantograph in a transform's local space. Yellow lines run from
 * the origin to p1 and from the point at the active joint distance along x to p2. When a solution
 * exists, yellow lines also join p1 and p2 to the end effector p0, with optional blue link-length
 * circles and a green end-effector circle. Without a solution, only red link-length circles are
 * drawn. Gizmo colour and matrix are reset at the end.
 */
using System;
using Valvalix.Models.Pantograph;
using Valvalix.Models.Physical;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    [Serializable]
    public class PantographGizmoDrawer
    {
        #region Members

        #region Serialized State
        [Header("Gizmos")]
        [SerializeField] private bool m_DrawLinkRadii = true;
        [SerializeField] private bool m_DrawEndEffector = true;
        #endregion

        #region Methods

        private void DrawLine(Transform transform, Vector2 p0, Vector2 p1, Color color)
        {
            Gizmos.color = color;
            // Points are local 2D coordinates, so the transform's matrix places them in world
            // space.
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawLine(p0, p1);
        }

        private void DrawCircle(Transform transform, Vector2 position, float radius, Color color)
        {
            const int segments = 128;

            Gizmos.color = color;
            // Translating after localToWorld puts the circle's centre at position, while the loop
            // below draws around the origin.
            Gizmos.matrix = transform.localToWorldMatrix * Matrix4x4.Translate(position);

            var angle = 0f;
            // Each of the 128 steps is 2π/128 radians, so the last end point lands back at angle
            // 2π and closes the circle.
            var angleStep = 2f * Mathf.PI / segments;
            for (var i = 0; i < segments; i++)
            {
                var x0 = Mathf.Cos(angle) * radius;
                var y0 = Mathf.Sin(angle) * radius;

                angle += angleStep;

                var x1 = Mathf.Cos(angle) * radius;
                var y1 = Mathf.Sin(angle) * radius;

                var p0 = new Vector2(x0, y0);
                var p1 = new Vector2(x1, y1);

                Gizmos.DrawLine(p0, p1);
            }
        }

        public void DrawGizmos(Transform transform, ForwardPantographSolver solver, ForwardPantographSolution solution,
            LengthUnit lengthUnit, AngleUnit angleUnit)
        {
            // The solution is unpacked into its three points; the two trailing values are
            // discarded.
            var (p0, p1, p2, _, _) = solution.As(LengthUnit.Meters, AngleUnit.Degrees);

            // The second base joint lies on the local x axis at the active joint distance.
            var end = new Vector2((float)solver.activeJointDistance, 0f);

            DrawLine(transform, Vector2.zero, p1, Color.yellow);
            DrawLine(transform, end, p2, Color.yellow);

            if (solution.exists)
            {
                if (m_DrawLinkRadii)
                {
                    DrawCircle(transform, p1, (float)solver.passiveLink1Length, Color.blue);
                    DrawCircle(transform, p2, (float)solver.passiveLink2Length, Color.blue);
                }


                if (m_DrawEndEffector)
                {
                    // One thirty-second of the summed passive link lengths: with links of 0.16 and
                    // 0.16 the radius is 0.01.
                    var endEffectorRadius =
                        ((float)solver.passiveLink1Length + (float)solver.passiveLink2Length) / 32.0f;
                    DrawCircle(transform, p0, endEffectorRadius, Color.green);
                }

                DrawLine(transform, p1, p0, Color.yellow);
                DrawLine(transform, p2, p0, Color.yellow);
            }
            else if (m_DrawLinkRadii)
            {
                DrawCircle(transform, p1, (float)solver.passiveLink1Length, Color.red);
                DrawCircle(transform, p2, (float)solver.passiveLink2Length, Color.red);
            }

            // Resets the shared Gizmos state so that later gizmo drawing starts from white and the
            // identity matrix.
            Gizmos.color = Color.white;
            Gizmos.matrix = Matrix4x4.identity;
        }
        #endregion

        #endregion
    }
}
