/*
 * Scrolls one background object left each frame, and once it has travelled one sprite width, snaps
 * it to x = -repeatedSpriteWidth so the scroll repeats.
 */
using UnityEngine;

public class RepeatScrollSprite : MonoBehaviour
{
    public GameObject bgSet0bg;
    public float moveSpeed;
    public float repeatedSpriteWidth;
    float _xPosMoveChk;

    void Update()
    {
        float yPos;
        Vector3 localPosTmp0;
        float zPos;
        Vector3 localPosTmp;

        _xPosMoveChk += moveSpeed * Time.deltaTime;

        localPosTmp0 = bgSet0bg.transform.localPosition;

        yPos = localPosTmp0.y;

        localPosTmp = bgSet0bg.transform.localPosition;

        zPos = localPosTmp.z;

        bgSet0bg.transform.localPosition += new Vector3(moveSpeed * -1 * Time.deltaTime, 0, 0);

        // For example, width 10 and speed 2 reset about every 5 seconds, keeping the y and z read
        // before the move.
        if (_xPosMoveChk > repeatedSpriteWidth)
        {

            _xPosMoveChk = 0;

            bgSet0bg.transform.localPosition = new Vector3(repeatedSpriteWidth * -1, yPos, zPos);

        }
    }
}
