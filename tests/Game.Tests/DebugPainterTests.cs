/*
 * Checks how long DebugPainter keeps the shapes it is given. Each draw call queues into a list on
 * the painter component, and the test reads those lists by field name and counts them. Shapes with
 * no duration drop out after one engine step. The octagon and circle, drawn with a 0.5 second
 * duration, stay until more time than that has passed.
 */
using System.Collections;
using UnityEngine;
using Velverix.Utilities;
using Xunit;

namespace Game.Tests
{
    public class DebugPainterTests
    {
        private static int Count(DebugPainterMono painter, string list)
        {
            // Every list is read as a non-generic ICollection, since only its count is needed.
            return TestGame.Field<ICollection>(painter, list).Count;
        }

        [Fact]
        public void ShapesWithoutDurationLastOneFrameTimedOnesUntilTimePassesThem()
        {
            TestGame.Reset();
            Host.SceneBuilders.CreateCamera("Main Camera");

            DebugPainter.DrawLine(Vector3.zero, Vector3.one, Color.red);
            DebugPainter.DrawRect(new Rect(0f, 0f, 2f, 1f), Color.green);
            DebugPainter.DrawOctagon(Vector2.zero, 1f, Color.blue, 0.5f);
            DebugPainter.DrawCircle(Vector2.zero, 1f, Color.white, 0.5f);
            DebugPainter.DrawSphere(Vector3.zero, 1f, Color.white);
            DebugPainter.DrawBounds(new Bounds(Vector3.zero, Vector3.one), Color.yellow);
            DebugPainter.DrawBounds(new Bounds(new Vector3(500f, 0f, 0f), Vector3.one), Color.yellow);

            DebugPainterMono painter = DebugPainterMono.GetPainter();
            // The line, the rect's four edges and the octagon's eight sides all queue as lines. Of
            // the two bounds drawn, only one is queued.
            Assert.Equal(1 + 4 + 8, Count(painter, "m_linesToDraw"));
            Assert.Equal(1, Count(painter, "m_circlesToDraw"));
            Assert.Equal(1, Count(painter, "m_spheresToDraw"));
            Assert.Equal(1, Count(painter, "m_boundsToDraw"));

            Engine.Step();
            // After one step only the octagon's eight timed lines and the timed circle remain.
            Assert.Equal(8, Count(painter, "m_linesToDraw"));
            Assert.Equal(1, Count(painter, "m_circlesToDraw"));
            Assert.Equal(0, Count(painter, "m_spheresToDraw"));
            Assert.Equal(0, Count(painter, "m_boundsToDraw"));

            // 0.6 seconds passes the 0.5 second duration, so both lists empty.
            Engine.RunSeconds(0.6f);
            Assert.Equal(0, Count(painter, "m_linesToDraw"));
            Assert.Equal(0, Count(painter, "m_circlesToDraw"));
        }
    }
}
