/*
 * Keeps the 11 by 11 grid of letter tiles and lays them out on screen. AddLetterBehavior works out
 * a tile's cell from the number after the first space in its object name and stores the tile
 * there. SetLetterPositions then places every tile from its stored cell, so every cell must be
 * filled before it runs.
 */
using System;
using Prime31;
using UnityEngine;
using Norvitia;

public class LetterManager
{
    public LetterBehavior[,] letters;

    public LetterManager()
    {
        this.letters = new LetterBehavior[11, 11];
    }

    public void AddLetterBehavior(LetterBehavior letter)
    {
        int Y = 0;
        int X = 0;
        int index = 0;
        try
        {
            string strNumber = letter.name.Substring(letter.name.IndexOf(" ") + 1);

            if (kTools.IsInteger(strNumber))
            {
                // Names count from 1 across rows, so a name ending " 13" gives index 12, row 1 and
                // column 1. Numbers below 1 or above 121 fall outside the array and end in the
                // catch below.
                index = int.Parse(strNumber) - 1;
                Y = index / 11;
                X = index - (Y * 11);

                letter.gridX = X;
                letter.gridY = Y;

                this.letters[X, Y] = letter;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("AddLetterBehavior Exception: (" + index + ", " + Y + ", " + X + ") " + ex.ToString());

            NorvitiaExceptionHandler.Instance.CrashLog("AddLetterBehavior Exception: (" + index + ", " + Y + ", " + X + ") " + ex.Message, ex.StackTrace, string.Empty);
        }
    }

    public void SetLetterPositions(int puzzleWidth, int puzzleHeight)
    {
        float cellWidth = Globals.norvitiaPlatform.OriginalScreenWidth / 11f;
        float cellHeight = Globals.norvitiaPlatform.OriginalScreenWidth / 11f;
        float letterX = 0f;
        float letterY = 0f;

        float startX = 0;
        float startY = 0;

        // The small custom game centres an 8-cell-wide board: with width 640 the offset is (640 - 8 *
        // 58.18) / 2, about 87.
        if (Globals.gameBehavior.isSmallGame)
        {
            startX = (Globals.norvitiaPlatform.OriginalScreenWidth - (8 * cellWidth)) / 2;
            startY = (Globals.norvitiaPlatform.OriginalScreenWidth - (8 * cellHeight)) / 2;
        }

        // For each leter from (0, 0) to (10, 10)
        for (int x = 0; x < this.letters.GetLength(0); x++)
        {
            for (int y = 0; y < this.letters.GetLength(1); y++)
            {
                // Starts at the left edge, so with width 640 the centre of column 0 is -320 +
                // 29.09, rounded to -291, and column 10's is 291.
                letterX = Globals.norvitiaPlatform.OriginalScreenWidth / -2f;

                letterX += startX;
                letterX += (this.letters[x, y].gridX * cellWidth);
                letterX += (cellWidth / 2);

                this.letters[x, y].trans.SetX(Mathf.RoundToInt(letterX));

                letterY = 0;
                // Rows go down as gridY grows. On the small board with width 640, row 0 sits at
                // 204 and row 7 at -204.
                letterY -= startY;

                // Subtracting 5 puts the middle of the 11 rows at y = 0, with row 0 at the top.
                float theGridY = this.letters[x, y].gridY - 5f;
                letterY -= (theGridY * cellHeight);

                this.letters[x, y].trans.SetY(Mathf.RoundToInt(letterY));
            }
        }
    }

}
