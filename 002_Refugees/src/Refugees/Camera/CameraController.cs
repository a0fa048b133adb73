/*
 * Pans an orthographic camera across the x–z plane, driven both by bound input axes and by
 * scripted moves toward tiles, and animates its zoom. The keyboard and mouse-drag handlers are
 * bound in OnEnable and unbound in OnDisable. Each handler is gated by CanUpdateInput and then
 * clamps the position into bounds. The scripted move coroutines clear useMouse while they run,
 * which blocks those handlers, and restore it before calling the callback. GetInstance returns the
 * instance that Awake stores and OnDestroy clears.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections;
using Refugees.Game;
using Refugees.Game.Rendering;

namespace Refugees.Camera
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Holds the last controller to run Awake, and OnDestroy clears it only if it still points
        /// at this one.
        /// </summary>
        private static CameraController s_instance;

        private UnityEngine.Camera m_camera;
        /// <summary>
        /// Box that the camera position is clamped into after every input step.
        /// </summary>
        public Bounds bounds;

        public PostProcessEffectsManager effects;

        public float mouseSensivity = 0.25f;
        public float keyboardSpeed = 10.0f;

        public bool useMouse = true;

        public CameraController()
        {

        }

        private void Awake()
        {
            m_camera = GetComponent<UnityEngine.Camera>();

            s_instance = this;
        }

        private void OnEnable()
        {
            InputManager.BindAxis("Horizontal", this, UpdateHorizontalButton);
            InputManager.BindAxis("Mouse X", this, UpdateHorizontalMouse);

            InputManager.BindAxis("Vertical", this, UpdateVerticalButton);
            InputManager.BindAxis("Mouse Y", this, UpdateVerticalMouse);
        }

        private void OnDisable()
        {
            InputManager.UnbindAxis("Horizontal", this, UpdateHorizontalButton);
            InputManager.UnbindAxis("Mouse X", this, UpdateHorizontalMouse);

            InputManager.UnbindAxis("Vertical", this, UpdateVerticalButton);
            InputManager.UnbindAxis("Mouse Y", this, UpdateVerticalMouse);
        }

        /// <summary>
        /// Input moves the camera only while useMouse is set (a scripted move clears it),
        /// ActionsHighway has nothing queued, and the game isn't paused.
        /// </summary>
        bool CanUpdateInput()
        {
            return (useMouse == true && ActionsHighway.IsEmpty() == true && RefugeesGame.GetGameState() != GAME_STATE.PAUSE);
        }

        void UpdateHorizontalMouse(float val)
        {
            if (CanUpdateInput() == false)
                return;

            // Only a drag with the left button held, and not over a UI element, pans the camera.
            // The position moves opposite to the mouse delta: a delta of 4 with sensitivity 0.25
            // moves x by -1.
            if (InputManager.IsMouseButton(0) == true && EventSystem.current.IsPointerOverGameObject() == false)
            {
                transform.position += new Vector3(-val, 0, 0) * mouseSensivity;
            }

            // Clamping runs even when nothing moved, and a position already inside bounds is left
            // unchanged.
            FitInBounds();
        }

        void UpdateVerticalMouse(float val)
        {
            if (CanUpdateInput() == false)
                return;

            if (InputManager.IsMouseButton(0) == true && EventSystem.current.IsPointerOverGameObject() == false)
            {
                // Mouse Y drives the world z axis, because the camera pans on the x–z plane.
                transform.position += new Vector3(0, 0, -val) * mouseSensivity;
            }
            
            FitInBounds();
        }

        void UpdateHorizontalButton(float val)
        {
            if (CanUpdateInput() == false)
                return;

            // Time.deltaTime is scaled by timeScale, so dividing by it gives real frame time, and
            // the pan speed stays keyboardSpeed units per real second at any game speed. For
            // example, timeScale 0.5 with a scaled delta of 0.01 gives 0.02 s, so a full axis
            // moves 0.2 units.
            transform.position += new Vector3(val, 0, 0) * (Time.deltaTime / Time.timeScale) * keyboardSpeed;
            
            FitInBounds();
        }

        void UpdateVerticalButton(float val)
        {
            if (CanUpdateInput() == false)
                return;

            transform.position += new Vector3(0, 0, val) * (Time.deltaTime / Time.timeScale) * keyboardSpeed;

            FitInBounds();
        }

        /// <summary>
        /// Bounds.ClosestPoint pulls an outside point onto the box on every axis, so the camera
        /// height is changed too if it lies outside the bounds' y range.
        /// </summary>
        void FitInBounds()
        {
            Vector3 pos = transform.position;

            if (bounds.Contains(pos) == false)
            {
                pos = bounds.ClosestPoint(pos);
                transform.position = pos;
            }
        }

        /// <summary>
        /// Jumps at once, keeping the current height so that only x and z follow the tile centre.
        /// </summary>
        public void SetCameraToTile(Tile tile)
        {
            Vector3 pos = new Vector3();
            Vector3 tilePos = tile.GetCenterWorld();
            pos.x = tilePos.x;
            pos.z = tilePos.z;
            pos.y = transform.position.y;

            m_camera.transform.position = pos;
        }

        /// <summary>
        /// A null tile skips the move and runs the callback at once. This overload always passes
        /// ignoreTimeScale false, so the duration runs in game time.
        /// </summary>
        public void MoveCameraLinear_Time(float time, Tile targetTile, bool canBeInterupt = false, Action callback = null)
        {
            if (targetTile == null)
            {
                if (callback != null)
                    callback();

                return;
            }

            Vector3 pos = new Vector3();
            Vector3 tilePos = targetTile.GetCenterWorld();
            pos.x = tilePos.x;
            pos.z = tilePos.z;
            pos.y = transform.position.y;

            StartCoroutine(_moveCameraLinear(time, pos, canBeInterupt, false, callback));
        }

        public void MoveCameraLinear_Speed(float speed, Tile targetTile, bool canBeInterupt = false, bool ignoreTimeScale = false, Action callback = null)
        {
            Vector3 pos = new Vector3();
            Vector3 tilePos = targetTile.GetCenterWorld();
            pos.x = tilePos.x;
            pos.z = tilePos.z;
            pos.y = transform.position.y;

            // The duration is distance over speed, with speed in units per second. For example, 20
            // units at speed 5 gives a 4 second move.
            float time = Vector3.Distance(transform.position, pos) / speed;
            StartCoroutine(_moveCameraLinear(time, pos, canBeInterupt, ignoreTimeScale, callback));
        }

        /// <summary>
        /// Unlike the linear moves, this one eases out. Each frame it covers a speed × delta
        /// fraction of the remaining gap until the camera is within threshold.
        /// </summary>
        public void MoveCameraLerped(float speed, Tile targetTile, float threshold = 0.05f, bool canBeInterupt = false, bool ignoreTimeScale = false, Action callback = null)
        {
            Vector3 pos = new Vector3();
            Vector3 tilePos = targetTile.GetCenterWorld();
            pos.x = tilePos.x;
            pos.z = tilePos.z;
            pos.y = transform.position.y;

            StartCoroutine(_moveCameraLerped(speed, pos, threshold, canBeInterupt, ignoreTimeScale, callback));
        }

        /// <summary>
        /// Moves at a constant rate by interpolating from start to target with the elapsed
        /// fraction. InverseLerp clamps that fraction to 1, so the last step lands exactly on the
        /// target. Holding the left button either stops the move where it is (canBeInterupt) or
        /// makes the remaining time pass ten times faster.
        /// </summary>
        IEnumerator _moveCameraLinear(float time, Vector3 targetPosition, bool canBeInterupt = false, bool ignoreTimeScale = false, Action callback = null)
        {
            bool useMouseOld = useMouse;
            useMouse = false;
            Vector3 startPos = transform.position;
            float timer = 0f;
            float speedMult = 1.0f;
            while (timer < time)
            {
                
                timer += (ignoreTimeScale ? (Time.deltaTime / Time.timeScale) : Time.deltaTime) * speedMult;
                transform.position = Vector3.Lerp(startPos, targetPosition, Mathf.InverseLerp(0f, time, timer));

                bool mouse = Input.GetMouseButton(0);
                if (mouse)
                {
                    if (canBeInterupt)
                    {
                        // On interrupt the camera stays where it is, and useMouse is still
                        // restored and the callback still runs after the loop.
                        yield return null;
                        break;
                    }
                    else
                    {
                        speedMult = 10.0f;
                    }
                }

                // Each step waits for the end of the frame, so one step runs per frame.
                yield return new WaitForEndOfFrame();
            }
            useMouse = useMouseOld;
            if (callback != null)
                callback();
        }

        IEnumerator _moveCameraLerped(float speed, Vector3 targetPosition, float threshold = 0.05f, bool canBeInterupt = false, bool ignoreTimeScale = false, Action callback = null)
        {
            bool useMouseOld = useMouse;
            useMouse = false;
            float speedMult = 1.0f;
            // The loop ends only within threshold. With threshold 0.05 and 10% of the gap closed
            // per frame, a gap of 10 takes 51 frames.
            while (Vector3.Distance(transform.position, targetPosition) > threshold)
            {
                // Vector3.Lerp clamps its factor to 1, so a large speed × delta snaps straight to
                // the target.
                transform.position = Vector3.Lerp(transform.position, targetPosition, speed * (ignoreTimeScale ? (Time.deltaTime / Time.timeScale) : Time.deltaTime) * speedMult);

                bool mouse = Input.GetMouseButton(0);
                if (mouse)
                {
                    if (canBeInterupt)
                    {
                        yield return null;
                        break;
                    }
                    else
                    {
                        speedMult = 10.0f;
                    }
                }
                
                yield return new WaitForEndOfFrame();
            }
            useMouse = useMouseOld;
            if (callback != null)
                callback();
        }

        public float GetSize()
        {
            return m_camera.orthographicSize;
        }

        public void SetSize(float size)
        {
            m_camera.orthographicSize = size;
        }

        public void ZoomCamera_Lerped(float size, float speed)
        {
            StartCoroutine(_zoomCameraLerped(size, speed));
        }

        /// <summary>
        /// Eases orthographicSize toward size in real time. A left-button press ends the loop, and
        /// the size is then set to the target, so a click finishes the zoom at once rather than
        /// stopping it.
        /// </summary>
        IEnumerator _zoomCameraLerped(float size, float speed)
        {
            while(Mathf.Abs(m_camera.orthographicSize - size) > 0.05f)
            {
                m_camera.orthographicSize = Mathf.Lerp(m_camera.orthographicSize, size, speed * Time.deltaTime / Time.timeScale);
                
                if(Input.GetMouseButton(0))
                {
                    yield return null;
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            m_camera.orthographicSize = size;
        }

        void OnDestroy()
        {
            if (s_instance == this)
                s_instance = null;
        }

        public static CameraController GetInstance()
        {
            return s_instance;
        }
    }
}
