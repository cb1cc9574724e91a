/*
 * Adds no members, so it behaves exactly like MBoard.
 */
using UnityEngine;

public class MBrushBoard : MBoard {
    

}
