/*
 * Maps pitch positions to cells of the pitch's ball and player grids, and picks a random point
 * near the centre and a goalkeeper waiting point. Grid sizes come from the array dimensions, and
 * cell sizes come from dividing the pitch bounds by them.
 */
using UnityEngine;

public static class PitchPositionHelper
{
    public static int GetBallCellId(Cell ballCell)
    {
        return GameGlobals.Pitch.BallGrid[ballCell.X, ballCell.Y];
    }

    public static int GetBallCellId(Vector3 ballPosition)
    {
        return GetBallCellId(GetBallCell(ballPosition));
    }

    public static Cell GetBallCell(Vector3 ballPosition)
    {
        // Positions are measured from 0, with x counted from the left and y from the top. Example:
        // bounds 100 by 60 with a 10 by 6 grid give 10-unit cells, so (25, 55) maps to column 2
        // and row floor(5 / 10) = 0. Clamping puts off-pitch positions into border cells.
        float cellWidth = GameGlobals.Pitch.Bounds.width / GameGlobals.Pitch.BallGrid.GetLength(0);
        float cellHeight = GameGlobals.Pitch.Bounds.height / GameGlobals.Pitch.BallGrid.GetLength(1);
        
        int cellX = Mathf.Clamp(Mathf.FloorToInt(ballPosition.x / cellWidth), 0, GameGlobals.Pitch.BallGrid.GetLength(0) - 1);
        int cellY = Mathf.Clamp(Mathf.FloorToInt((GameGlobals.Pitch.Bounds.height - ballPosition.y) / cellHeight), 0, GameGlobals.Pitch.BallGrid.GetLength(1) - 1);

        return new Cell(cellX, cellY);
    }

    public static Vector3 GetPlayerCellPosition(Cell playerCell, bool isOnLeftSide)
    {
        float cellWidth = GameGlobals.Pitch.Bounds.width / GameGlobals.Pitch.PlayerGrid.GetLength(0);
        float cellHeight = GameGlobals.Pitch.Bounds.height / GameGlobals.Pitch.PlayerGrid.GetLength(1);

        //Invert x-axis for players since cell 0 is on the right side of the pitch
        float x = cellWidth * (GameGlobals.Pitch.PlayerGrid.GetLength(0) - 1 - playerCell.X) + cellWidth * 0.5f;
        // Placing points at 40% or 60% of the cell height gives the two sides different heights in
        // the same cell.
        float y = cellHeight * playerCell.Y + cellHeight * (isOnLeftSide ? 0.4f : 0.6f);

        return new Vector3(x, y);
    }

    public static Vector2 GetRandomPitchCenterPosition()
    {
        // The direction is normalised and the distance is uniform up to CenterPointRadius, so
        // points gather near the centre. A zero draw normalises to zero, giving the centre itself.
        Vector2 currentPosition = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;

        float centerPointMul = Random.Range(0, GameGlobals.Pitch.CenterPointRadius);
        return GameGlobals.Pitch.CenterPoint + currentPosition * centerPointMul;
    }

    public static Vector2 GetGKWaitingPoint(Goal targetGoal, Player goalKeeper)
    {
        // Both goals use the penalty area's xMin. Only the y offset of two keeper radii flips:
        // below the goal line centre for the left goal, above it otherwise.
        if (targetGoal == GameGlobals.Pitch.LeftGoal)
        {
            float x = targetGoal.PenaltyArea.xMin;
            float y = targetGoal.GoalLineCenterPoint.y - goalKeeper.Physics.Radius * 2;

            return new Vector2(x, y);
        }

        float x2 = targetGoal.PenaltyArea.xMin;
        float y2 = targetGoal.GoalLineCenterPoint.y + goalKeeper.Physics.Radius * 2;

        return new Vector2(x2, y2);
    }
}
