using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    /// <summary>
    /// An abstract node GameObject component/behavior that
    /// solves/computes inverse or forward kinematics solutions
    /// via an <see cref="ISolver{TInput,TSolution}"/>.
    /// </summary>
    /// <typeparam name="TNode">The node type the implementing component will present.</typeparam>
    [DefaultExecutionOrder(-100)]
    public abstract class SolverNodeComponent<TNode> : ResolvedNodeComponent<TNode>
        where TNode : Node
    {
        /// <summary>
        /// Many dirtying calls in one frame lead to a single Solve on the next Update.
        /// </summary>
        private bool m_SolutionIsDirty;
        protected abstract bool dirtyGraphicsOnSolve { get; }
        protected abstract void Solve();

        protected void SetSolutionDirty()
        {
            m_SolutionIsDirty = true;
        }

        protected override void SetAllDirty()
        {
            base.SetAllDirty();
            SetSolutionDirty();
        }

        /// <summary>
        /// Solve runs before the flag is cleared, so a SetSolutionDirty call made during Solve is
        /// cleared as well.
        /// </summary>
        protected override void Update()
        {
            if (m_SolutionIsDirty)
            {
                Solve();
                m_SolutionIsDirty = false;
                // Graphics are marked dirty only after a solve, so they are redrawn from the new
                // solution.
                if (dirtyGraphicsOnSolve)
                {
                    SetGraphicsDirty();
                }
            }
        }
    }
}
