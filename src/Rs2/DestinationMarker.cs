/*
 * Places one marker at a ground point, picking one of two materials by whether the point is
 * movable, and hides it on request; it stays hidden from Init until the first showMark.
 */
using UnityEngine;

namespace Rs2
{
    public class DestinationMarker : MonoSingleton<DestinationMarker>
    {
        
        
        public Material moveable;
        
        
        public Material unmoveable;
        
        
        private Transform _transform;
        
        
        private Renderer _renderer;

        
        public override void Init()
        {
            this._transform = this.transform;
            this._renderer = base.GetComponent<Renderer>();
            this._renderer.enabled = false;
        }

        
        public void showMark(Vector3 position, bool isMoveable)
        {
            // Raises the mark 0.1 units above the point; since Vector3 is a struct, the caller's
            // value is unaffected.
            position.y += 0.1f;
            this._renderer.material = ((!isMoveable) ? this.unmoveable : this.moveable);
            this._transform.position = position;
            this._renderer.enabled = true;
        }

        
        public void hideMark()
        {
            this._renderer.enabled = false;
        }
    }
}
