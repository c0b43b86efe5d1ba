/*
 * FollowPath, path gizmos, Bezier, SliderColors and ScrollViewItemPool are each driven here on
 * objects built in code. Private serialized fields are set with Host.SetField; for the follower
 * and the pool this happens while their GameObject is inactive, so the values are in place when it
 * is activated. Time moves forward through Host.RunFrame, and positions are read after each frame.
 * In the follow tests, a speed of 2 with quarter-second frames covers half of a path segment per
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using uTools;
using Xunit;

namespace CommonFramework.Tests
{
    public class PathFollowTests : EngineTest
    {
        private int m_laps;

        /// <summary>
        /// Points (10,0,0), (11,0,0), (11,1,0): children of a path at (10,0,0).
        /// </summary>
        private static PathDefinition NewPath(E_PATH_FOLLOW_TYPE followType, float x = 10f)
        {
            var path = new GameObject("Path").AddComponent<PathDefinition>();
            Host.SetField(path, "m_pathFollowType", followType);
            path.transform.position = new Vector3(x, 0f, 0f);
            foreach (Vector3 point in new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f) })
            {
                var pointObject = new GameObject("Point");
                pointObject.transform.SetParent(path.transform);
                // These are local offsets, so in world space the points sit at x, x+1 and (x+1,
                // 1).
                pointObject.transform.localPosition = point;
            }
            return path;
        }

        private FollowPath NewFollower(PathDefinition path, bool isAutoPlay, int maxFollowCount = 0)
        {
            var followerObject = new GameObject("Mover");
            followerObject.SetActive(false);
            var follower = followerObject.AddComponent<FollowPath>();
            follower.isAutoPlay = isAutoPlay;
            Host.SetField(follower, "m_moveSpeed", 2f);
            Host.SetField(follower, "m_pathDefinition", path);
            Host.SetField(follower, "m_maxFollowCountWhenLoopOrPingpong", maxFollowCount);
            followerObject.SetActive(true);
            follower.FinishFollowPathEvents += () => ++m_laps;
            return follower;
        }

        private static List<Vector3> Track(FollowPath follower, int frames)
        {
            var positions = new List<Vector3>();
            for (int i = 0; i < frames; ++i)
            {
                Host.RunFrame(0.25f);
                positions.Add(follower.transform.position);
            }
            return positions;
        }

        [Fact]
        public void OnceAutoPlaysAlongThePointsAndStopsAfterOneLap()
        {
            FollowPath follower = NewFollower(NewPath(E_PATH_FOLLOW_TYPE.ONCE), true);
            Vector3 atFinish = Vector3.zero;
            follower.FinishFollowPathEvents += () => atFinish = follower.transform.position;

            List<Vector3> track = Track(follower, 6);

            // Two frames per side: 10.5 and 11 on the first side, (11, 0.5) and (11, 1) on the
            // second, after which the follower stays on the last point.
            Assert.Equal(new[] { new Vector3(10.5f, 0f, 0f), new Vector3(11f, 0f, 0f), new Vector3(11f, 0.5f, 0f), new Vector3(11f, 1f, 0f), new Vector3(11f, 1f, 0f), new Vector3(11f, 1f, 0f) }, track);
            Assert.Equal(1, m_laps);
            Assert.True(atFinish == new Vector3(11f, 1f, 0f));
        }

        [Fact]
        public void LoopGoesBackToTheFirstPointUntilTheMaximumLaps()
        {
            FollowPath follower = NewFollower(NewPath(E_PATH_FOLLOW_TYPE.LOOP), false, 2);
            Host.RunFrame(0.25f);
            Assert.True(follower.transform.position == Vector3.zero);

            follower.Play();
            Assert.True(follower.transform.position == new Vector3(10f, 0f, 0f));
            List<Vector3> track = Track(follower, 14);

            // The closing segment from (11, 1) back to (10, 0) is about 1.41 long, yet after one
            // frame the follower is at its midpoint, just as on the unit-length sides. The tests
            // expect each segment to take the same time whatever its length.
            Assert.True(track[4] == new Vector3(10.5f, 0.5f, 0f));
            Assert.True(track[5] == new Vector3(10f, 0f, 0f));
            Assert.True(track[6] == new Vector3(10.5f, 0f, 0f));
            Assert.Equal(2, m_laps);
            // A lap is three segments, or six frames: track[5] ends lap one and track[11] ends lap
            // two, after which the follower stays put.
            Assert.True(track[11] == new Vector3(10f, 0f, 0f) && track[13] == track[11]);
        }

        [Fact]
        public void PingPongComesBackTheWayItWent()
        {
            FollowPath follower = NewFollower(NewPath(E_PATH_FOLLOW_TYPE.PINGPONG), true);

            List<Vector3> track = Track(follower, 9);

            // The return leg takes the points in reverse: (11, 0.5) on the way down, (10, 0, 0) at
            // track[7], where the lap count rises.
            Assert.True(track[4] == new Vector3(11f, 0.5f, 0f));
            Assert.True(track[6] == new Vector3(10.5f, 0f, 0f));
            Assert.True(track[7] == new Vector3(10f, 0f, 0f));
            Assert.True(track[8] == new Vector3(10.5f, 0f, 0f));
            Assert.Equal(1, m_laps);

            // A frame that spans two and a half laps.
            Host.RunFrame(5f);
            // At 2 segments per second, 5 s is 10 segments, and a ping-pong lap is 4. Starting
            // half way through the first segment (track[8]), the follower ends half way down the
            // third, at (11, 0.5).
            Assert.True(follower.transform.position == new Vector3(11f, 0.5f, 0f));
        }

        [Fact]
        public void PauseResumeSpeedAndANewPathSteerTheFollower()
        {
            FollowPath follower = NewFollower(NewPath(E_PATH_FOLLOW_TYPE.ONCE), true);
            Track(follower, 1);

            follower.Pause();
            Assert.True(Track(follower, 2)[1] == new Vector3(10.5f, 0f, 0f));
            follower.Resume();
            Assert.True(Track(follower, 1)[0] == new Vector3(11f, 0f, 0f));
            follower.SetMoveSpeed(-3f);
            // With a negative speed the follower is expected to stay on (11, 0, 0).
            Assert.True(Track(follower, 2)[1] == new Vector3(11f, 0f, 0f));

            follower.SetMoveSpeed(2f);
            // A path made in this same frame, before its own Start has run.
            PathDefinition other = NewPath(E_PATH_FOLLOW_TYPE.ONCE, -5f);
            // After SetPathDefinition, Play starts the follower on the new path's first point,
            // (-5, 0, 0).
            follower.SetPathDefinition(other);
            follower.Play();
            Assert.True(follower.transform.position == new Vector3(-5f, 0f, 0f));
            Assert.True(Track(follower, 1)[0] == new Vector3(-4.5f, 0f, 0f));
        }

        [Fact]
        public void GizmosDrawThePathAndTheBezierPoints()
        {
            PathDefinition path = NewPath(E_PATH_FOLLOW_TYPE.ONCE);
            Host.SetField(path, "m_pathColor", Color.green);
            var bezier = new GameObject("Curve").AddComponent<Bezier>();
            bezier.path = new[] { Vector3.zero, Vector3.one };

            List<Gizmos.Shape> shapes = Host.DrawGizmos();

            // The path draws a sphere for each point with a line between neighbours; then the
            // Bezier draws one wire sphere for each of its two points.
            Assert.Equal(new[] { "Sphere", "Line", "Sphere", "Line", "Sphere", "WireSphere", "WireSphere" }, shapes.ConvertAll(shape => shape.Kind));
            Assert.Equal(Color.green, shapes[1].Color);
            Assert.True(shapes[1].From == new Vector3(11f, 0f, 0f) && shapes[1].To == new Vector3(10f, 0f, 0f));
            Assert.Equal(Color.red, shapes[2].Color);
            Assert.Equal(0.2f, shapes[2].Radius);
            Assert.True(shapes[6].From == Vector3.one);
            Assert.Equal(1f, shapes[6].Radius);
        }
    }

    public class WidgetTests : EngineTest
    {
        [Fact]
        public void BezierMovesItsTargetAlongTheCurveAsItTweens()
        {
            var parent = new GameObject("Parent");
            parent.transform.position = new Vector3(100f, 0f, 0f);
            var curveObject = new GameObject("Curve");
            curveObject.transform.SetParent(parent.transform);
            var bezier = curveObject.AddComponent<Bezier>();
            bezier.path = new[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 1f, 0f), new Vector3(1f, 0f, 0f) };

            // Five frames of 0.1 s against the default one-second duration give factor 0.5. The
            // cubic curve at 0.5 weights the points 1/8, 3/8, 3/8 and 1/8, so x = 3/8 + 1/8 = 0.5
            // and y = 3/8 + 3/8 = 0.75, in local space under the parent at (100, 0, 0).
            Host.RunFrames(5, 0.1f);
            Assert.True(curveObject.transform.localPosition == new Vector3(0.5f, 0.75f, 0f));

            // Ten more frames bring the factor to 1, which is the last point, and the tween then
            // switches itself off.
            Host.RunFrames(10, 0.1f);
            Assert.True(curveObject.transform.localPosition == new Vector3(1f, 0f, 0f));

            bezier.isWorld = true;
            // With isWorld set, value 0 puts the world position, not the local one, on the first
            // point, (0, 0, 0).
            bezier.value = 0f;
            Assert.True(curveObject.transform.position == Vector3.zero);
        }

        [Fact]
        public void SliderColorsBlendsTheColoursByTheSliderValue()
        {
            var sliderObject = new GameObject("Slider");
            var slider = sliderObject.AddComponent<Slider>();
            var fill = new GameObject("Fill").AddComponent<Image>();
            fill.transform.SetParent(sliderObject.transform);
            // This value is set before SliderColors exists, so only its first frame can apply it.
            slider.value = 0.75f;
            sliderObject.AddComponent<SliderColors>();

            Host.RunFrame(0.1f);
            // The colours run red at 0, yellow at 0.5 and green at 1, so 0.75 lies half way from
            // yellow to green.
            Assert.Equal(Color.Lerp(Color.yellow, Color.green, 0.5f), fill.color);

            // Later changes recolour the fill at once through onValueChanged, with no frame run.
            slider.value = 0f;
            Assert.Equal(Color.red, fill.color);
            slider.value = 1f;
            Assert.Equal(Color.green, fill.color);

            // Another range: the value is placed within it.
            slider.minValue = -100f;
            slider.maxValue = 100f;
            // (50 + 100) / 200 = 0.75, which gives the same blend as before.
            slider.value = 50f;
            Assert.Equal(Color.Lerp(Color.yellow, Color.green, 0.5f), fill.color);
            slider.value = -100f;
            Assert.Equal(Color.red, fill.color);
        }

        [Fact]
        public void SliderColorsWithoutASliderLogsAnError()
        {
            new GameObject("Bar").AddComponent<SliderColors>();

            Host.RunFrame(0.1f);

            Assert.Contains(" 'uSliderColors' can't find 'Slider'.", Errors);
        }
    }

    /// <summary>
    /// Counts its Close calls, so the pool test can see when a returned item is closed.
    /// </summary>
    public class Slot : BaseGridItem
    {
        public int closeCount;

        public override void Close()
        {
            ++closeCount;
        }
    }

    public class GridItemPoolTests : EngineTest
    {
        private readonly ScrollViewItemPool m_pool;
        private readonly GameObject m_content = new GameObject("Content", typeof(RectTransform));

        public GridItemPoolTests()
        {
            var poolObject = new GameObject("Pool", typeof(RectTransform));
            poolObject.SetActive(false);
            m_pool = poolObject.AddComponent<ScrollViewItemPool>();
            Host.SetField(m_pool, "m_content", m_content);
            Host.SetField(m_pool, "m_itemPrefab", new GameObject("Slot", typeof(RectTransform), typeof(Slot)));
            Host.SetField(m_pool, "m_rescale", new Vector3(2f, 2f, 1f));
            poolObject.SetActive(true);
        }

        [Fact]
        public void GetItemInstantiatesUnderTheContentAndReusesTheOldestReturnedItem()
        {
            Assert.Null(m_pool.GetFirstUsingItem<Slot>());
            Slot first = m_pool.GetItem<Slot>();
            Slot second = m_pool.GetItem<Slot>();
            Slot third = m_pool.GetItem<Slot>();

            Assert.Equal("Slot(Clone)", first.name);
            Assert.Same(m_content.transform, first.transform.parent);
            // Three GetItem calls on an empty pool make three clones under the content, scaled by
            // m_rescale. In-use items keep the order they were taken in, and index 3 is past the
            // end.
            Assert.True(first.transform.localScale == new Vector3(2f, 2f, 1f));
            Assert.Same(first, m_pool.GetFirstUsingItem<Slot>());
            Assert.Same(third, m_pool.GetItemAtIndex<Slot>(2));
            Assert.Null(m_pool.GetItemAtIndex<Slot>(3));

            // Returning an item closes it once, hides it and moves it under the pool, while the
            // others keep their order.
            m_pool.ReturnPoolItem(second.gameObject);
            Assert.Equal(new[] { first, third }, m_pool.GetUsingItemList<Slot>());
            Assert.Equal(1, second.closeCount);
            Assert.False(second.gameObject.activeSelf);
            Assert.Same(m_pool.transform, second.transform.parent);

            m_pool.ReturnPoolAllItem();
            Assert.Empty(m_pool.GetUsingItemList<Slot>());
            Assert.Equal(1, third.closeCount);
            // Returned items come back oldest first: second, then first and third in the order
            // ReturnPoolAllItem returned them. A fourth request clones again.
            Assert.Same(second, m_pool.GetItem<Slot>());
            Assert.Same(first, m_pool.GetItem<Slot>());
            Assert.Same(third, m_pool.GetItem<Slot>());
            Assert.True(third.gameObject.activeSelf);
            Assert.Equal("Slot(Clone)", m_pool.GetItem<Slot>().name);
        }
    }
}
