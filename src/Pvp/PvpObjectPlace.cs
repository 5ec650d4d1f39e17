/*
 * Mutable grid cell for PvP placement, checked against a level's columns and rows.
 */
namespace Pvp
{
    // A cell of the PvP map: X = column, Y = row; (-1,-1) = not placed.
    [System.Serializable]
    public class PvpObjectPlace
    {
        public int X = -1;
        public int Y = -1;

        public PvpObjectPlace()
        {
        }

        public PvpObjectPlace(int inX, int inY)
        {
            X = inX;
            Y = inY;
        }

        public PvpObjectPlace(PvpObjectPlace inOther)
        {
            // A null source leaves the place at (-1,-1).
            if (inOther != null)
            {
                SetPlace(inOther);
            }
        }

        public bool IsValid(PvpLevelTableData inLevelData)
        {
            // An unplaced cell at (-1,-1) and a null level are both invalid.
            return inLevelData != null && X >= 0 && X < inLevelData.Col && Y >= 0 && Y < inLevelData.Row;
        }

        public void Reset()
        {
            X = -1;
            Y = -1;
        }

        public void SetPlace(PvpObjectPlace inOther)
        {
            X = inOther.X;
            Y = inOther.Y;
        }

        public bool IsEqual(int inCol, int inRow)
        {
            return X == inCol && Y == inRow;
        }

        public int ToMapIndex(int inMaxRows)
        {
            // Column-major index: e.g. X 2 and Y 3 with 5 rows gives 2*5+3 = 13.
            return X * inMaxRows + Y;
        }
    }
}
