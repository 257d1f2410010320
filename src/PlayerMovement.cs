/*
 * Moves the player between three lanes from the left and right buttons. A click shifts
 * newPlayerPosition by one. MovePosition tweens the sprite to that lane's point and records the
 * lane on Player, and RandomSpeechLoader may show a phrase. Each frame, Update disables whichever
 * button would leave lanes 1 to 3.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerMovement : MonoBehaviour
{
    public int newPlayerPosition;
    public Vector3 positionOne, positionTwo, positionThree;
    public static PlayerMovement Instance { get; set; }
    public GameObject PlayerSprite;
    public Button MoveLeft, MoveRight;

    public float playerSpeed;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        newPlayerPosition = 2;

    }

    // Update is called once per frame
    void Update()
    {

        DetectPosition();
    }

    public void DetectPosition()
    {
        if (PlayerSprite.activeSelf == true)
        {
            // Lane 1 disables only the left button and lane 3 only the right; both come back in
            // lane 2, which every move between the edges passes through.
            if (Player.Instance.playerPosition == 1)
            {
                MoveLeft.interactable = false;
            }
            else if (Player.Instance.playerPosition == 2)
            {
                MoveLeft.interactable = true;
                MoveRight.interactable = true;
            }
            else if (Player.Instance.playerPosition == 3)
            {
                MoveRight.interactable = false;
            }
        }
    }

    public void MovePosition()
    {
        // The inequality skips the tween when the target equals the current lane; a target outside
        // 1 to 3 matches no branch, and nothing moves.
        if (newPlayerPosition == 1 && Player.Instance.playerPosition != 1)
        {
            PlayerSprite.transform.DOMove(positionOne, playerSpeed);
            Player.Instance.playerPosition = 1;
        }
        else if(newPlayerPosition == 2 && Player.Instance.playerPosition != 2)
        {
            PlayerSprite.transform.DOMove(positionTwo, playerSpeed);
            Player.Instance.playerPosition = 2;
        }
        else if (newPlayerPosition == 3 && Player.Instance.playerPosition != 3)
        {
            PlayerSprite.transform.DOMove(positionThree, playerSpeed);
            Player.Instance.playerPosition = 3;
        }
    }

    public void MoveLeftOnClick()
    {
        newPlayerPosition--;
        MovePosition();
        RandomSpeechLoader.Instance.changeRand();
    }
    public void MoveRightOnClick()
    {
        newPlayerPosition++;
        MovePosition();
        RandomSpeechLoader.Instance.changeRand();
    }
}
