/*
 * Declares InputDrag as an empty class with no state or behaviour.
 */
using UnityEngine;

public class InputDrag
{
    
}
