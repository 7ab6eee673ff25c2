/*
 * UI helpers: sprite assignment through the ResourceManager singleton's atlas loader, a fade-out
 * coroutine for widgets, a touch check and a formatter that turns a byte count into a rounded-up
 * KB or MB label.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public static class Gui
    {
        #region Func

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void setSprite(UISprite sprite, KeyValue skillIconInfo)
        {
            // The KeyValue's key is used as the atlas name and its value as the sprite name.
            string atlasName = skillIconInfo.key;
            string spriteName = skillIconInfo.value;
            setSprite(sprite, atlasName, spriteName);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void setSprite(UISprite sprite, string atlasName, string spriteName)
        {
            UIAtlas atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(atlasName);
            // The atlas is assigned before the sprite name so that the name is resolved against
            // the newly loaded atlas.
            sprite.atlas = atlas;
            sprite.spriteName = spriteName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IEnumerator flashWidget(UIWidget widget, float speed = 1)
        {
            widget.gameObject.SetActive(false);
            yield return null;

            widget.gameObject.SetActive(true);
            widget.enabled = true;

            Color color = widget.color;
            color.a = 1;
            widget.color = color;

            // Alpha falls by speed per second, one step per frame. At speed 1 it takes about 0.7
            // seconds to drop from 1 to below 0.3, after which the object is hidden. Speed must be
            // positive, otherwise alpha never falls and the coroutine never ends.
            while (color.a >= 0.3f)
            {
                color.a -= Time.deltaTime * speed;
                widget.color = color;
                yield return null;
            }

            widget.gameObject.SetActive(false);
        }
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isAnyKeyPressed()
        {
            // Only Input.touchCount is consulted, so true means at least one touch is currently
            // active.
            if (Input.touchCount > 0)
                return true;
        
            return false;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string getSizeString(uint size)
        {
            // Sizes round up to whole units: 1,572,864 gives 2MB, 1,000 gives 1KB, 0 gives 0KB and
            // 1,048,575 gives 1024KB.
            if(size >= (1024 * 1024)) {
                return string.Format("{0}MB", Mathf.CeilToInt((float)size / (1024 * 1024)));
            } else {
                return string.Format("{0}KB", Mathf.CeilToInt((float)size / 1024));
            }
        }

        #endregion Func

    }
}
