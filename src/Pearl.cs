/*
 * Fires the win once, when a collider whose rigidbody is tagged Player enters the trigger, and
 * tells UIWin. The glow then grows until its x scale passes 1000.
 */
using UnityEngine;

public class Pearl : MonoBehaviour
{

    public Transform glow;
    public bool won = false;

    void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("collision: " + collision);
        if (collision.attachedRigidbody.CompareTag("Player")) {
            Debug.Log("Win");
            if(won == false) OnReachedPearl();
        }
    }

    [ContextMenu("Win")]
    void OnReachedPearl() {
        won = true;
        FindObjectOfType<UIWin>().OnWin();
    }

    private void Update()
    {
        if (won && glow.localScale.x < 1000) {
            glow.localScale += Vector3.one * Time.deltaTime;
            // Growth speeds up as the glow grows: each frame adds deltaTime, then multiplies by 1
            // + scale times deltaTime.
            glow.localScale *= 1 +glow.localScale.x * Time.deltaTime;
        }
    }
}
