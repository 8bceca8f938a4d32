/*
 * Places a sprite at a fixed depth in front of a camera, either over its parent's screen position
 * or over a GUITexture's screen position, and shows it only while the component is enabled.
 * Enabling starts a coroutine that turns on the renderer, restarts the animator and enables the
 * followers. When `time` is not negative, the coroutine also disables the component after that
 * many seconds. Disabling turns the followers off, cancels any pending timed disable and hides the
 * renderer.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Renderer))]
public class ManageSpriteInScene : MonoBehaviour {
    public Camera camera;
    public float depth = 10.0f;
    public float speed = -1;
    public float time = -1;
    public float nextTime = -1;
    public MonoBehaviour[] followers;
    public GUISync sync;
    public GUITexture reference;

    protected Animator animator;
    protected SpriteRenderer renderer;
    protected bool started;

    public bool actived() {
        // True when there is no sync, the sync is disabled, or the sync matches and its object is
        // active; OnEnable only shows the sprite when this holds.
        return this.sync == null || !this.sync.enabled || (this.sync.match && this.sync.gameObject.activeSelf);
    }

    protected void Start() {
        this.started = true;
        if (camera == null) {
            this.camera = Camera.current != null ? Camera.current : Camera.main;
        }
        if (this.reference == null) {
            // Projects the parent to screen space and back with z replaced by depth, so the sprite
            // sits over the parent at `depth` units from the camera.
            Vector3 pos = camera.WorldToScreenPoint(transform.parent.position);
            pos.z = this.depth;
            transform.position = camera.ScreenToWorldPoint(pos);
        } else {
            Vector3 pos = reference.transform.position;
            // The GUITexture position is a viewport fraction, so it is scaled to pixels; for
            // example, x 0.5 on a 1024-wide screen gives 512.
            pos.x = pos.x * Screen.width;
            pos.y = pos.y * Screen.height;
            pos.z = this.depth;
            transform.position = camera.ScreenToWorldPoint(pos);
        }
        this.animator = GetComponent<Animator>();
        this.renderer = GetComponent<SpriteRenderer>();
        // A negative speed leaves the animator's own speed unchanged.
        if (this.speed >= 0) {
            animator.speed = this.speed;
        }
    }
    protected void OnEnable() {
        // Unity calls OnEnable before the first Start, so Start is run here to set up the camera,
        // the position and the components that enabling() uses.
        if (!this.started) {
            Start();
        }
        if (actived()) {
            StartCoroutine(enabling());
        }
    }
    protected IEnumerator enabling() {
        this.renderer.enabled = true;
        this.animator.Play(0);
        foreach (MonoBehaviour mb in this.followers) {
            mb.enabled = true;
        }
        if (this.time < 0) {
            yield break;
        }
        // The current time is kept before nextTime replaces it. With time 3 and nextTime 1, the
        // first enable waits 3 s and later enables wait 1 s.
        float localTime = this.time;
        if (this.nextTime >= 0) {
            this.time = this.nextTime;
        }
        yield return new WaitForSeconds(localTime);
        // Disabling itself triggers OnDisable, which hides the renderer and the followers.
        this.enabled = false;
    }
    protected void OnDisable() {
        foreach (MonoBehaviour mb in this.followers) {
            mb.enabled = false;
        }
        // Cancels a pending timed disable if the component is turned off early.
        StopAllCoroutines();
        this.renderer.enabled = false;
    }
}
