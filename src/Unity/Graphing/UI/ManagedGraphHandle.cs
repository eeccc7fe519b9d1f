/*
 * Holds one stream's time series, its drawing settings and its freshness state, shared between the
 * threads that configure it and the main-thread manager that draws it. Each fluent IGraphHandle
 * method writes one or two settings fields under settingsMutex and returns the handle for
 * chaining. With joins handles into a ManagedGraphGroup whose owner draws every member; merging
 * two groups moves members across and returns the emptied group to a static pool. Refresh, Use and
 * HasExpired form a keep-alive: a handle not refreshed within its timeout after its last use
 * reports expired.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

using UnityEngine;

using Valvalix.Unity.UI;

namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    /// members includes the owner itself. The owner is whichever handle last called With on the
    /// group.
    /// </summary>
    public class ManagedGraphGroup {
        public ManagedGraphHandle owner;
        public HashSet<ManagedGraphHandle> members = new HashSet<ManagedGraphHandle>();
    }

    public class ManagedGraphHandle : IGraphHandle
    {
        /// <summary>
        /// Pool of released groups, reused by With instead of allocating a new one.
        /// </summary>
        static ConcurrentStack<ManagedGraphGroup> s_GroupStack = new ConcurrentStack<ManagedGraphGroup>();

        /// <summary>
        /// Taken before any handle's settings lock by With, so one grouping runs at a time.
        /// </summary>
        static readonly object s_GroupMutex = new object();

        /// <summary>
        /// Clears the owner and members before pooling, so a popped group starts empty.
        /// </summary>
        private static void ReleaseGroup(ManagedGraphGroup group) {
            group.owner = null;
            group.members.Clear();
            s_GroupStack.Push(group);
        }

        /// <summary>
        /// Used by the manager to name the window and graph and as the key for saved placements.
        /// </summary>
        public string info { get; private set; }
        
        public readonly Valvalix.Unity.Graphing.Data.TimeSeries<float> timeSeries;
        /// <summary>
        /// The caller supplies this lock, so the code writing the series and the manager reading it
        /// lock the same object.
        /// </summary>
        public readonly object timeSeriesMutex;

        /// <summary>
        /// A struct field. Readers copy it under settingsMutex, and the fluent methods write single
        /// fields in place.
        /// </summary>
        public ManagedGraphSettings settings;
        public readonly object settingsMutex;

        /// <summary>
        /// timestamp is the time of the last Use after a Refresh. isFresh is true from construction
        /// until the first Use.
        /// </summary>
        public DateTime timestamp;
        public bool isFresh;
        public readonly object handleMutex;

        public ManagedGraphHandle(Valvalix.Unity.Graphing.Data.TimeSeries<float> timeSeries, System.Object mutex, string info)
        {
            this.info = info;

            this.timeSeries = timeSeries;
            this.timeSeriesMutex = mutex;

            // Runs before settingsMutex is assigned, while no other thread can reach the handle.
            // The group is still null, so there is nothing to leave.
            ClearSettings();
            this.settingsMutex = new object();

            this.isFresh = true;
            this.handleMutex = new object();
        }

        private void ClearSettings()
        {
            settings.title = null;
            // Other handles may still share the group, so this handle only leaves it; the last
            // to leave pools it.
            if (settings.group != null) {
                settings.group.members.Remove(this);
                if (settings.group.members.Count == 0) {
                    ReleaseGroup(settings.group);
                }
                settings.group = null;
            }
            settings.container = null;
            settings.containerPlacement = null;
            // These are the defaults. Fields not set here, such as timeout, axis colour and
            // weight, and the graduation settings, keep their current values.
            settings.bestFit = true;
            settings.length = null;
            settings.domain = null;
            settings.range = null;
            settings.type = TimeSeriesPlotMovement.Trailing;
            settings.direction = TimeSeriesPlotDirection.RightToLeft;
            settings.showHorizontalAxisLabels = null;
            settings.showVerticalAxisLabels = null;
            settings.plotWeight = null;
            settings.plotColor = null;
            settings.plotAlpha = null;
            settings.plotStartColor = null;
            settings.plotEndColor = null;
            settings.plotStartAlpha = null;
            settings.plotEndAlpha = null;
            settings.backgroundColor = null;
            settings.backgroundAlpha = null;
            settings.fullscreen = null;
            settings.bringToFront = null;
        }

        public void Clear()
        {
            lock (settingsMutex) {
                ClearSettings();
            }
        }

        /// <summary>
        /// Marks the handle fresh again, so the next Use restarts the timeout.
        /// </summary>
        public void Refresh()
        {
            lock (handleMutex) {
                isFresh = true;
            }
        }

        /// <summary>
        /// Called by the manager after each frame it processes the handle; Refresh sets isFresh
        /// back to true. The time is stamped when a fresh value is drawn, so it is the time of
        /// the last use.
        /// </summary>
        public void Use()
        {
            lock (handleMutex) {
                if (isFresh) {
                    timestamp = DateTime.Now;
                }
                isFresh = false;
            }
        }

        /// <summary>
        /// Takes handleMutex, then settingsMutex. For example, with timeout 2 and a Use at t=10
        /// after a Refresh, the handle reports expired from t=12 unless Refresh is called first. It
        /// never expires while fresh or with no timeout set.
        /// </summary>
        public bool HasExpired()
        {
            lock (handleMutex) {
                lock (settingsMutex) {
                    return (!isFresh && settings.timeout != null && (DateTime.Now - timestamp).TotalSeconds >= settings.timeout);
                }
            }
        }

        IGraphHandle IGraphHandle.Title(string title)
        {
            lock (settingsMutex) {
                settings.title = title;
            }
            return this;
        }

        IGraphHandle IGraphHandle.In(RectTransform container)
        {
            lock (settingsMutex) {
                settings.container = container;
            }
            return this;
        }

        IGraphHandle IGraphHandle.In(RectTransform container, RectTransformPlacement placement)
        {
            lock (settingsMutex) {
                settings.container = container;
                settings.containerPlacement = placement;
            }
            return this;
        }

        /// <summary>
        /// Four cases. With neither handle grouped, a pooled or new group holds both. With one
        /// grouped, the other handle joins that group. With two different groups, all of their
        /// members move into ours and theirs is pooled. With the same group, the HashSet adds are
        /// no-ops. In every case this handle becomes the owner, and a null or non-managed other is
        /// ignored.
        /// </summary>
        IGraphHandle IGraphHandle.With(IGraphHandle other)
        {
            if (other != null) {
                var otherManagedGraph = other as ManagedGraphHandle;
                if (otherManagedGraph != null) {
                    // Locks this then other, one grouping at a time, so two threads joining the
                    // same pair in opposite directions never hold one lock each.
                    lock (s_GroupMutex)
                    lock (settingsMutex) {
                        lock (otherManagedGraph.settingsMutex) {
                            var ourGroup = this.settings.group;
                            var theirGroup = otherManagedGraph.settings.group;
                            bool ours = (ourGroup != null), theirs = (theirGroup != null);
                            if (ours || theirs) {
                                if (ours & theirs && ourGroup != theirGroup) {
                                    foreach (var member in theirGroup.members) {
                                        // Other's settings lock is already held here; every
                                        // remaining member is locked before its group field is
                                        // repointed.
                                        if (member == otherManagedGraph) {
                                            ourGroup.members.Add(member);
                                            member.settings.group = ourGroup;
                                        } else {
                                            lock (member.settingsMutex) {
                                                ourGroup.members.Add(member);
                                                member.settings.group = ourGroup;
                                            }
                                        }
                                    }
                                    // No member points at theirGroup after the loop, so it can be
                                    // cleared and pooled.
                                    ReleaseGroup(theirGroup);
                                }
                                if (!ours) {
                                    // After a merge, ours is true and the else branch re-adds
                                    // other, which the HashSet ignores.
                                    theirGroup.members.Add(this);
                                    settings.group = theirGroup;
                                } else {
                                    ourGroup.members.Add(otherManagedGraph);
                                    otherManagedGraph.settings.group = ourGroup;
                                }
                            } else {
                                if (!s_GroupStack.TryPop(out var group)) {
                                    group = new ManagedGraphGroup();
                                }
                                group.members.Add(this);
                                group.members.Add(otherManagedGraph);
                                settings.group = group;
                                otherManagedGraph.settings.group = group;
                            }
                            // The caller becomes the owner, so the manager draws the whole group
                            // in this handle's graph and hides the others.
                            settings.group.owner = this;
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Applies With pair by pair. Each call sets the owner to this handle, so it ends up owning
        /// every managed handle in the sequence.
        /// </summary>
        IGraphHandle IGraphHandle.With(IEnumerable<IGraphHandle> others)
        {
            foreach (var other in others) {
                ((IGraphHandle)this).With(other);
            }

            return this;
        }

        IGraphHandle IGraphHandle.BestFit()
        {
            lock (settingsMutex) {
                settings.bestFit = true;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotMovement(TimeSeriesPlotMovement type)
        {
            lock (settingsMutex) {
                settings.type = type;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotDirection(TimeSeriesPlotDirection direction)
        {
            lock (settingsMutex) {
                settings.direction = direction;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotColor(Color color)
        {
            lock (settingsMutex) {
                settings.plotColor = color;
            }
            return this;
        }

        /// <summary>
        /// Sets both axes at once; the single-axis methods below set one each.
        /// </summary>
        IGraphHandle IGraphHandle.ShowAxes(bool visible)
        {
            lock (settingsMutex) {
                settings.showHorizontalAxisLabels = visible;
                settings.showVerticalAxisLabels = visible;
            }
            return this;
        }

        IGraphHandle IGraphHandle.ShowHorizontalAxis(bool visible)
        {
            lock (settingsMutex) {
                settings.showHorizontalAxisLabels = visible;
            }
            return this;
        }

        IGraphHandle IGraphHandle.ShowVerticalAxis(bool visible)
        {
            lock (settingsMutex) {
                settings.showVerticalAxisLabels = visible;
            }
            return this;
        }

        /// <summary>
        /// When true, the manager ignores the explicit list for this axis and puts ticks at the two
        /// ends of the plotted data span.
        /// </summary>
        IGraphHandle IGraphHandle.HorizontalMinMaxGraduations(bool visible)
        {
            lock (settingsMutex) {
                settings.horizontalMinMaxGraduations = visible;
            }
            return this;
        }

        IGraphHandle IGraphHandle.VerticalMinMaxGraduations(bool visible)
        {
            lock (settingsMutex) {
                settings.verticalMinMaxGraduations = visible;
            }
            return this;
        }

        IGraphHandle IGraphHandle.HorizontalGraduations(IEnumerable<float> graduations)
        {
            lock (settingsMutex) {
                if (settings.horizontalGraduations == null) {
                    // Copies the values, reusing the existing list when there is one, so later
                    // changes to the caller's sequence do not show up here.
                    settings.horizontalGraduations = new List<float>(graduations);
                } else {
                    settings.horizontalGraduations.Clear();
                    settings.horizontalGraduations.AddRange(graduations);
                }
            }
            return this;
        }

        IGraphHandle IGraphHandle.VerticalGraduations(IEnumerable<float> graduations)
        {
            lock (settingsMutex) {
                if (settings.verticalGraduations == null) {
                    settings.verticalGraduations = new List<float>(graduations);
                } else {
                    settings.verticalGraduations.Clear();
                    settings.verticalGraduations.AddRange(graduations);
                }
            }
            return this;
        }

        /// <summary>
        /// Stored as a (min, max) tuple and passed to SetPointsFromTimeSeries along with length and
        /// range.
        /// </summary>
        IGraphHandle IGraphHandle.Domain(float min, float max)
        {
            lock (settingsMutex) {
                settings.domain = (min, max);
            }
            return this;
        }

        IGraphHandle IGraphHandle.Length(float seconds)
        {
            lock (settingsMutex) {
                settings.length = seconds;
            }
            return this;
        }

        IGraphHandle IGraphHandle.Range(float min, float max)
        {
            lock (settingsMutex) {
                settings.range = (min, max);
            }
            return this;
        }

        /// <summary>
        /// Overrides the alpha of the plot colour whether or not PlotColor is set, as resolved by
        /// the manager's ResolveColor.
        /// </summary>
        IGraphHandle IGraphHandle.PlotOpacity(float alpha)
        {
            lock (settingsMutex) {
                settings.plotAlpha = alpha;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotStartColor(Color color)
        {
            lock (settingsMutex) {
                settings.plotStartColor = color;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotEndColor(Color color)
        {
            lock (settingsMutex) {
                settings.plotEndColor = color;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotStartOpacity(float alpha)
        {
            lock (settingsMutex) {
                settings.plotStartAlpha = alpha;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotEndOpacity(float alpha)
        {
            lock (settingsMutex) {
                settings.plotEndAlpha = alpha;
            }
            return this;
        }

        IGraphHandle IGraphHandle.AxisWeight(float weight)
        {
            lock (settingsMutex) {
                settings.axisLineWeight = weight;
            }
            return this;
        }

        IGraphHandle IGraphHandle.AxisColor(Color color)
        {
            lock (settingsMutex) {
                settings.axisColor = color;
            }
            return this;
        }

        IGraphHandle IGraphHandle.PlotWeight(float weight)
        {
            lock (settingsMutex) {
                settings.plotWeight = weight;
            }
            return this;
        }

        IGraphHandle IGraphHandle.BackgroundColor(Color color)
        {
            lock (settingsMutex) {
                settings.backgroundColor = color;
            }
            return this;
        }

        IGraphHandle IGraphHandle.BackgroundOpacity(float alpha)
        {
            lock (settingsMutex) {
                settings.backgroundAlpha = alpha;
            }
            return this;
        }

        /// <summary>
        /// Makes the manager expand the graph's window and keep the graph in it even when a
        /// container is set. Only ClearSettings sets it back.
        /// </summary>
        IGraphHandle IGraphHandle.Fullscreen()
        {
            lock (settingsMutex) {
                settings.fullscreen = true;
            }
            return this;
        }

        /// <summary>
        /// The manager acts on this only when the graph moves back into its window.
        /// </summary>
        IGraphHandle IGraphHandle.BringToFront()
        {
            lock (settingsMutex) {
                settings.bringToFront = true;
            }
            return this;
        }

        /// <summary>
        /// Until this is set, HasExpired is always false, because ClearSettings leaves timeout as
        /// it is.
        /// </summary>
        IGraphHandle IGraphHandle.Timeout(float seconds)
        {
            lock (settingsMutex) {
                settings.timeout = seconds;
            }
            return this;
        }
    }
}
