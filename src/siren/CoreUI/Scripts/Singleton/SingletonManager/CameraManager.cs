/*
 * Wraps the main scene camera as a singleton that exposes its properties, zoom, move, look-at and
 * reset operations, and conversions between screen, world and local coordinates. On awake it
 * captures Camera.main and records its starting local position and rotation, and backToOrigin
 * later restores them. Zoom and move can be instant or run as DOTween tweens lasting
 * animationDuration, and they raise OnCameraZoom or OnCameraMove so listeners can follow the view.
 * getSides and getWorldCorners compute four frustum points at a given depth and write them into
 * one shared array.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class CameraManager : MonoSingleton<CameraManager>
{
    public event CommonDelegates.VoidDelegate OnCameraZoom;
    public event CommonDelegates.VoidDelegate OnCameraMove;
    /// <summary>
    /// Seconds used by every tween here: zoom, move, look-at and the rotation in backToOrigin.
    /// </summary>
    public float animationDuration = 0.7f;

    protected Vector3 originPos = Vector3.zero;		// 카메라의 원래 위치
    protected Vector3 originLookAt = Vector3.zero;	// 카메라의 원래 바라보는 곳

    protected Camera gameCamera { get; set; }

    /// <summary>
    /// Holds only the latest moveTo callback; an earlier move tween that completes later invokes
    /// whatever is stored at that moment, and backToOrigin sets it to null.
    /// </summary>
    protected TweenCallback onMoveCompleteCallback;

    protected override void OnSingletonAwake()
    {
        base.OnSingletonAwake();
        // Must run before other members, since nearly all of them dereference gameCamera.
        updateGameCamera();
    }

    /// <summary>
    /// update game camera
    /// </summary>
    public void updateGameCamera()
    {
        gameCamera = Camera.main;
        // When Camera.main is null, gameCamera becomes null and the previous origin values are
        // kept.
        if (gameCamera == null)
            return; // 카메라가 없을경우 중단

        originPos = gameCamera.transform.localPosition;
        // eulerAngles is the world rotation while originPos is local; backToOrigin reapplies each
        // in the same space it was read from.
        originLookAt = gameCamera.transform.eulerAngles;
    }

    public void showLayer(CameraLayer layer, bool show)
    {
        if (show)
        {
            // Sets or clears only the bit for this layer; for layer 5 the mask gains or loses 1 <<
            // 5 = 32 and other bits stay as they are.
            gameCamera.cullingMask |= (1 << (int)layer);
        }
        else
        {
            gameCamera.cullingMask &= ~(1 << (int)layer);
        }
    }


    public Camera current
    {
        get { return gameCamera; }
    }

    public Vector3 localPosition
    {
        get
        {
            return gameCamera.transform.localPosition;
        }
    }

    public float orthographicSize
    {
        get
        {
            return gameCamera.orthographicSize;
        }
    }

    public float aspect
    {
        get { return gameCamera.aspect; }
        set { gameCamera.aspect = value; }
    }

    public void setTo3D()
    {

    }

    public void setTo2D()
    {
        if ( gameCamera != null)
        {
        }
    }

    public bool isIn3D()
    {
        return false;
    }

    /// <summary>
    /// Bounds are inclusive, so a point exactly at x = Screen.width or y = 0 still counts as on
    /// screen.
    /// </summary>
    public bool isInScreen( Vector3 mousePos )
    {
        if (mousePos.x < 0) return false;
        if (mousePos.x > Screen.width) return false;
        if (mousePos.y < 0) return false;
        if (mousePos.y > Screen.height) return false;
        return true;
    }

    public bool isIn2D()
    {
        return true;
    }

    public string cameraName
    {
        get { return gameCamera.name; }
        set { gameCamera.name = value; }
    }

    public Rect rect
    {
        get { return gameCamera.rect; }
        set { gameCamera.rect = value; }
    }

    public Rect pixelRect
    { 
        get { return gameCamera.pixelRect; }
        set { gameCamera.pixelRect = value; }
    }

    public int pixelHeight
    {
        get { return gameCamera.pixelHeight; }
    }

    public int pixelWidth
    {
        get { return gameCamera.pixelWidth; }
    }

    public float nearClipPlane
    {
        get { return gameCamera.nearClipPlane; }
        set { gameCamera.nearClipPlane = value; }
    }

    public float farClipPlane
    {
        get { return gameCamera.farClipPlane; }
        set { gameCamera.farClipPlane = value; }
    }

    /// <summary>
    /// 카메라 줌
    /// </summary>
    /// <param name="goalZoom"> 줌의 최대, 최소 크기 : SharedData.zoomMapMax, SharedData.zoomMapMin </param>
    public void zoomTo(float goalZoom, bool withAnim = true)
    {
        // Clamps goalZoom with SharedData.zoomMapMax as the lower bound and SharedData.zoomMapMin
        // as the upper; if those were 3 and 10, a goal of 1 becomes 3 and a goal of 12 becomes 10.
        float maxZoom = Math.Max(goalZoom, SharedData.zoomMapMax);
        maxZoom = Math.Min(maxZoom, SharedData.zoomMapMin);

        if (!withAnim)
        {
            gameCamera.orthographicSize = maxZoom;
            notifyZoom();
        }
        else
        {
            // notifyZoom runs on every tween update, so listeners see each intermediate
            // orthographic size, not only the final one.
            DOTween.To(() => gameCamera.orthographicSize, (x) => gameCamera.orthographicSize = x, maxZoom, animationDuration).OnUpdate(notifyZoom);
        }
    }

    protected void notifyZoom()
    {
        OnCameraZoom?.Invoke();
    }

    /// <summary> 카메라의 위치 이동 </summary>
    /// <param name="newPos"> 바뀔 위치 </param>
    /// <param name="withAnim"> 에니메이션 사용 유무 </param>
    /// <param name="callback"> 카메라 이동 시 호출할 함수 </param>
    public void moveTo(Vector3 newPos, bool withAnim = true, TweenCallback callback = null )
    {
        onMoveCompleteCallback = callback;

        // Keeps the camera's current z so only x and y take effect; a target of (4, 2, 99) with
        // camera z of -10 moves to (4, 2, -10).
        newPos.Set(newPos.x, newPos.y, gameCamera.transform.localPosition.z);

        if (!withAnim)
        {
            gameCamera.transform.localPosition = newPos;
            notifyMove();
        }
        else
        {
            // OnCameraMove fires on every update, then once more on completion through notifyMove,
            // which also runs the stored callback.
            gameCamera.transform.DOLocalMove(newPos, animationDuration).OnUpdate(() => OnCameraMove?.Invoke()).OnComplete(notifyMove);
        }
    }

    protected void notifyMove()
    {
        OnCameraMove?.Invoke();
        onMoveCompleteCallback?.Invoke();
    }


    /// <summary>
    /// 카메라가 바라보는 방향을 바꿀 수 있다.
    /// </summary>
    /// <param name="worldPos"> 월드 포지션 </param>
    /// <param name="withAnim"> 사용한다면 DoTween을 사용할 것 </param>
    public void lookAt(Vector3 worldPos, bool withAnim = true)
    {
        if(!withAnim)
        {
            gameCamera.transform.LookAt(worldPos);
        }
        else
        {
            // No event is raised on either path, unlike moveTo and zoomTo.
            DG.Tweening.ShortcutExtensions.DOLookAt(gameCamera.transform, worldPos, animationDuration);
        }
    }

    /// <summary> 카메라의 초기 위치로 되돌립니다 </summary>
    public void backToOrigin(bool withAnim = true)
    {
        // Passing no callback clears any pending move callback; the position and rotation tweens
        // run side by side for the same duration.
        moveTo(originPos, withAnim);
        if (!withAnim)
            gameCamera.transform.eulerAngles = originLookAt;
        else
            gameCamera.transform.DORotate(originLookAt, animationDuration);
    }

    /// <summary> 화면 크기 </summary>
    public static Vector2 screenSize
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    /// <summary>
    /// 화면 중앙의 화면 좌표를 반환합니다.
    /// </summary>
    public Vector3 screenCenterPoint
    {
        // Integer division truncates, so a 1081-pixel-wide screen gives a center x of 540.
        get { return new Vector3(Screen.width / 2, Screen.height / 2, 0f); }
    }

    public Vector3 screenToWorldPoint(Vector3 pos)
    {
        return gameCamera.ScreenToWorldPoint(pos);
    }

    public Vector3 screenToLocalPoint(Vector3 pos, Transform inTransform)
    {
        // pos.z is read as the distance in front of the camera.
        return worldToLocalPoint(gameCamera.ScreenToWorldPoint(pos), inTransform);
    }

    public Vector3 worldToLocalPoint(Vector3 pos, Transform inTransform)
    {
        // A null transform gives Vector3.zero rather than the unconverted point.
        if (inTransform == null) return Vector3.zero;
        return inTransform.InverseTransformPoint(pos);
    }

    public Vector3 localToWorldPoint(Vector3 pos, Transform inTransform)
    {
        if (inTransform == null) return Vector3.zero;
        return inTransform.TransformPoint(pos);
    }

    public Vector3 localToScreenPoint(Vector3 pos, Transform inTransform)
    {
        // With a null inTransform, localToWorldPoint returns zero, so the world origin is
        // projected.
        return gameCamera.WorldToScreenPoint(localToWorldPoint(pos, inTransform));
    }

    public Vector3 worldToScreenPoint(Vector3 pos)
    {
        return gameCamera.WorldToScreenPoint(pos);
    }

    /// <summary>
    /// Shared buffer for getSides and getWorldCorners; each call overwrites the array the previous
    /// call returned, so callers must copy it before calling again.
    /// </summary>
    protected Vector3[] mSides = new Vector3[4];

    public Vector3[] getSides()
    {
        // The default depth is halfway between the clip planes; with 0.3 and 1000 it is 500.15.
        return getSides(Mathf.Lerp(gameCamera.nearClipPlane, gameCamera.farClipPlane, 0.5f));
    }

    public Vector3[] getSides( float depth )
    {
        return getSides(depth, null);
    }

    public Vector3[] getSides( Transform relativeTo )
    {
        return getSides(Mathf.Lerp(gameCamera.nearClipPlane, gameCamera.farClipPlane, 0.5f), relativeTo);
    }

    public Vector3[] getSides( float depth, Transform relativeTo )
    {
        if (gameCamera.orthographic)
        {
            // orthographicSize is half the view height, so the vertical extent runs from -size to
            // +size and the horizontal extent is then scaled by the aspect.
            float height = gameCamera.orthographicSize;
            float left = -height;
            float right = height;
            float bottom = -height;
            float top = height;

            Rect r = gameCamera.rect;
            // Screen ratio times viewport rect ratio; at 1920×1080 with a full rect and size 5,
            // ratio is about 1.778, so left and right become about -8.89 and 8.89.
            float ratio = screenSize.x / screenSize.y;
            ratio *= (r.width / r.height);

            left *= ratio;
            right *= ratio;

            Transform t = gameCamera.transform;

            Quaternion rot = t.rotation;
            Vector3 pos = t.position;

            // Midpoints of the left, top, right and bottom edges in that order, rotated by the
            // camera and offset to its world position.
            mSides[0] = rot * new Vector3(left, 0f, depth) + pos;
            mSides[1] = rot * new Vector3(0f, top, depth) + pos;
            mSides[2] = rot * new Vector3(right, 0f, depth) + pos;
            mSides[3] = rot * new Vector3(0f, bottom, depth) + pos;
        }
        else
        {
            // Perspective camera
            mSides[0] = gameCamera.ViewportToWorldPoint(new Vector3(0f, 0.5f, depth));
            // Viewport coordinates run from 0 to 1 starting at the bottom-left, so (0.5, 1) is the
            // top-edge midpoint; z is the distance from the camera.
            mSides[1] = gameCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f, depth));
            mSides[2] = gameCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, depth));
            mSides[3] = gameCamera.ViewportToWorldPoint(new Vector3(0.5f, 0f, depth));
        }

        // Converts the points in place into relativeTo's local space.
        if (relativeTo != null)
            for (int i = 0; i < 4; ++i)
                mSides[i] = relativeTo.InverseTransformPoint(mSides[i]);

        return mSides;
    }

    public Vector3[] getWorldCorners()
    {
        float depth = Mathf.Lerp(gameCamera.nearClipPlane, gameCamera.farClipPlane, 0.5f);

        return getWorldCorners(depth);
    }

    public Vector3[] getWorldCorners( float depth )
    {
        return getWorldCorners(depth, null);
    }

    public Vector3[] getWorldCorners( Transform relativeTo )
    {
        return getWorldCorners(Mathf.Lerp(gameCamera.nearClipPlane, gameCamera.farClipPlane, 0.5f), relativeTo);
    }

    public Vector3[] getWorldCorners( float depth, Transform relativeTo )
    {
        if (gameCamera.orthographic)
        {
            float height = gameCamera.orthographicSize;
            float left = -height;
            float right = height;
            float bottom = -height;
            float top = height;

            Rect r = gameCamera.rect;
            Vector2 screenSizes = screenSize;
            float ratio = screenSizes.x / screenSizes.y;
            ratio *= (r.width / r.height);

            left *= ratio;
            right *= ratio;

            Transform t = gameCamera.transform;

            Quaternion rot = t.rotation;
            Vector3 pos = t.position;

            // Same extents as getSides but corners ordered bottom-left, top-left, top-right,
            // bottom-right.
            mSides[0] = rot * new Vector3(left, bottom, depth) + pos;
            mSides[1] = rot * new Vector3(left, top, depth) + pos;
            mSides[2] = rot * new Vector3(right, top, depth) + pos;
            mSides[3] = rot * new Vector3(right, bottom, depth) + pos;
        }
        else
        {
            // Perspective camera
            mSides[0] = gameCamera.ViewportToWorldPoint(new Vector3(0f, 0.0f, depth));
            mSides[1] = gameCamera.ViewportToWorldPoint(new Vector3(0f, 1f, depth));
            mSides[2] = gameCamera.ViewportToWorldPoint(new Vector3(1f, 1f, depth));
            mSides[3] = gameCamera.ViewportToWorldPoint(new Vector3(1f, 0.0f, depth));
        }

        if (relativeTo != null)
            for (int i = 0; i < 4; ++i)
                mSides[i] = relativeTo.InverseTransformPoint(mSides[i]);

        return mSides;
    }
}
