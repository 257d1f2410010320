/*
 * Holds the player's lane, 1 to 3 and starting at 2, which PlayerMovement reads and writes.
 * Touching a Spike-tagged object hides the player and ends the game, and Respawn restores both
 * position and lane.
 */
using UnityEngine;

public class Player : MonoBehaviour
{

    public static Player Instance { get; set; }
    public int playerPosition;
    void Awake()
    {
        Instance = this;
        playerPosition = 2;
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Spike")
        {
            gameObject.SetActive(false);
            GameController.Instance.GameOver();
        }
    }

    public void Respawn()
    {
        transform.position = new Vector3(0f, 1.2f, 1f);
        gameObject.SetActive(true);
        playerPosition = 2;
    }

}
