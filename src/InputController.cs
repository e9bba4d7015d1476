/*
 * Lazily creates and caches one platform-specific input source: the first read of Input builds a
 * mouse controller on the desktop, editor, web player and NaCl platforms and a touch controller on
 * any other platform, each on a new GameObject. When that component is disabled it calls
 * OnInputLost, which clears the cache so the next read builds a fresh source.
 */
using UnityEngine;

namespace ColonialDefense
{
    public static class InputController
    {
        private static IAbstractInput _input;
        private static EInputType _inputType;

        public static IAbstractInput Input
        {
            get { if (_input == null) { Setup(); } return _input; } 
        }

        public static void OnInputLost(IAbstractInput input)
        {
            // Only the current source clears the cache; a loss reported by an older component
            // leaves it untouched.
            if (_input == input)
            {
                _input = null;
            }
        }

        private static void Setup()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.NaCl:
                    _inputType = EInputType.Mouse;
                    _input = CreateMouseInput();
                    break;

                default:
                    _inputType = EInputType.Touch;
                    _input = CreateTouchInput();
                    break;
            }
        }

        private static MouseInputController CreateMouseInput()
        {
            var go = new GameObject("MouseInputController", typeof(MouseInputController));
            return go.GetComponent<MouseInputController>();
        }

        private static TouchInputController CreateTouchInput()
        {
            var go = new GameObject("TouchInputController", typeof(TouchInputController));
            return go.GetComponent<TouchInputController>();
        }
    }
}
