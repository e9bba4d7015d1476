/*
 * Raises OnObjectDestroyed when Unity destroys this component or its object, so other code can
 * react.
 */
using System;
using UnityEngine;

public class OnDestroyEvent : MonoBehaviour
{
    public event Action OnObjectDestroyed;

   private void OnDestroy()
   {
       if (OnObjectDestroyed != null)
       {
           OnObjectDestroyed();
       }
   }
}
