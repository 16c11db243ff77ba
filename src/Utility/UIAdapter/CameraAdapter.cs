/*
 * At Start, fits the attached camera to the screen's width-to-height ratio against a fixed design
 * ratio. An orthographic size is multiplied by design over actual ratio, and a perspective field
 * of view becomes 50 times that ratio, never below 50.
 */
using UnityEngine;

namespace Utility.UIAdapter
{
    /// <summary>
    /// UI适配类
    /// </summary>
    public class CameraAdapter : MonoBehaviour
    {
        private float _defaultFOV = 50;
        private float _width;
        private float _height;
        private float _ratio;
        private Vector2 _sizeDelta;
        private float _designRatio;
        private Camera _camera;

        private void Start()
        {
            _width = Screen.width;
            _height = Screen.height;
            _ratio = _width / _height;

            _designRatio = 1334 / 750.0f;


            _camera = this.gameObject.GetComponent<Camera>();

            if(_camera.orthographic) _camera.orthographicSize = _designRatio / _ratio * _camera.orthographicSize;
            else
            {
                // Example: a 2:1 screen gives about 0.89, so FOV stays 50; a 1.5:1 screen gives
                // about 59.
                if (_designRatio / _ratio * _defaultFOV < _defaultFOV)
                {
                    _camera.fieldOfView = _defaultFOV;
                }
                else
                {
                    _camera.fieldOfView = _designRatio / _ratio * _defaultFOV;
                }
            }
        }

    }
}
