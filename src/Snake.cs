/*
 * Snake adds nothing to Monster and uses its behavior unchanged.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class Snake : Monster
    {
    }
}
