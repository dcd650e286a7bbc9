/*
 * Stores a letter tile's text and grid cell, and forwards pointer enter, press and exit events on
 * its collider to Globals.gameBehavior, passing itself.
 */
using Norvitia;

public class LetterBehavior : NorvitiaMonoBehaviour
{
    public tk2dTextMesh textLetter;
    public int gridX;
    public int gridY;
    public int wordPlacementIndex = -1;

    public LetterBehavior()
    {
    }

    void OnMouseEnter()
    {
        Globals.gameBehavior.PointerEnter(this);
    }

    void OnMouseDown()
    {
		Globals.gameBehavior.PointerDown(this);
    }
    
    void OnMouseExit()
    {
        Globals.gameBehavior.PointerExit(this);
    }
	
}
