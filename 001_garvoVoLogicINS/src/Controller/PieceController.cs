/*
 * Tracks a piece's orientation as a quarter-turn count from 0 to 3 plus a flipped flag, and
 * rotates or mirrors shape coordinate lists to match. ResetOrientationWithCoordinates moves both
 * together back to the unflipped, orientation-0 form.
 */
using System.Collections.Generic;
using garvoVo.Logic.INS.Model;

namespace garvoVo.Logic.INS.Controller
{
    public static class PieceController
    {
        /// <summary>
        /// A flipped piece is mirrored, so a clockwise turn counts down instead of up. The count
        /// wraps: 3 becomes 0 when unflipped, and 0 becomes 3 when flipped.
        /// </summary>
        public static void TurnClockwise(Piece piece)
        {
            if (!piece.Flipped)
            {
				piece.Orientation++;
				if (piece.Orientation > 3)
				{
					piece.Orientation = 0;
				}
            }
            else
            {
				piece.Orientation--;
				if (piece.Orientation < 0)
				{
					piece.Orientation = 3;
				}
            }
        }

		public static void TurnCounterClockwise(Piece piece)
		{
			if (!piece.Flipped)
			{
				piece.Orientation--;
                if (piece.Orientation < 0)
                {
                    piece.Orientation = 3;
                }
            }
			else
			{
				piece.Orientation++;
				if (piece.Orientation > 3)
				{
					piece.Orientation = 0;
				}
			}
		}

        public static void Flip(Piece piece)
        {
            piece.Flipped = !piece.Flipped;
        }

        public static void ResetOrientation(Piece piece)
        {
            if (piece.Flipped) { Flip(piece); }
            while (piece.Orientation != 0) { TurnClockwise(piece); }
        }

		/// <summary>
		/// Rotates each point in place, mapping (x, y) to (y, -x), so (1, 0) becomes (0, -1). The
		/// counter-clockwise method below is its exact inverse.
		/// </summary>
		public static void TurnShapeCoordinatesClockwise(List<Coordinate> ShapeCoordinates)
		{
			foreach (Coordinate coordinate in ShapeCoordinates)
			{
				int oldX = coordinate.X;
				coordinate.X = coordinate.Y;
				coordinate.Y = -oldX;
			}
		}

		public static void TurnShapeCoordinatesCounterClockwise(List<Coordinate> ShapeCoordinates)
		{
			foreach (Coordinate coordinate in ShapeCoordinates)
			{
				int oldX = coordinate.X;
				coordinate.X = -coordinate.Y;
				coordinate.Y = oldX;
			}
		}

        /// <summary>
        /// Mirrors across the Y axis by negating X only.
        /// </summary>
        public static void FlipShapeCoordinates(List<Coordinate> ShapeCoordinates)
        {
            foreach (Coordinate coordinate in ShapeCoordinates)
            {
                coordinate.X = -coordinate.X;
            }
        }

        public static void ResetOrientationWithCoordinates(Piece piece, List<Coordinate> ShapeCoordinates)
        {
            // Unflipping comes first, so the clockwise turns that follow act on the unmirrored
            // shape and count up, as TurnClockwise does once the flag is cleared.
            if (piece.Flipped)
            {
                Flip(piece);
                FlipShapeCoordinates(ShapeCoordinates);
            }
            while (piece.Orientation != 0)
            {
                TurnClockwise(piece);
                TurnShapeCoordinatesClockwise(ShapeCoordinates);
            }
        }
    }
}
