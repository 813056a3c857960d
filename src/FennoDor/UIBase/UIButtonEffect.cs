/*
 * Swaps a Button's normal and pressed sprites for ImgNormal and ImgPressed while Active is true,
 * showing EffectGameObj. Turning it off puts the saved sprites back. Awake caches the Button;
 * without one, only the effect object is toggled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FennoDor.UIBase
{
    public class UIButtonEffect: MonoBehaviour,IUIStateEffect
    {
        private Sprite _rawImgNormal;
        private Sprite _rawImgPressed;
        private SpriteState _rawState;
        private Button _button;

        public GameObject EffectGameObj;
        public Sprite ImgNormal;
        public Sprite ImgPressed;
        private bool _active = false;

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                // A second activation keeps the sprites saved by the first.
                if (value && _active)
                    return;
                _active = value;
                if (_active)
                    OnValide();
                else
                    OnInValide();
            }
        }

        protected void Awake()
        {
            _button = GetComponent<Button>();
        }

        private void OnValide()
        {
            // Saves the button's current sprite and sprite state before replacing them, keeping
            // the disabled and highlighted sprites.
            if (_button != null) {
                _rawImgNormal = _button.image.sprite;
                _rawImgPressed= _button.spriteState.pressedSprite;
                _rawState = _button.spriteState;

                _button.image.sprite = ImgNormal;
                _button.spriteState = new SpriteState()
                {
                    disabledSprite = _button.spriteState.disabledSprite,
                    highlightedSprite = _button.spriteState.highlightedSprite,
                    pressedSprite = ImgPressed
                };
            }
            if (EffectGameObj != null)
                EffectGameObj.SetActive(true);
        }

        private void OnInValide()
        {
            if (_button != null)
            {
                // Each saved value is restored only if it is non-null, so when the original
                // pressed sprite was null, ImgPressed stays in place.
                if (_rawImgNormal != null)
                    _button.image.sprite = _rawImgNormal;
                if (_rawState.pressedSprite != null)
                    _button.spriteState = _rawState;
            }
            if (EffectGameObj != null)
                EffectGameObj.SetActive(false);
        }
    }
}
