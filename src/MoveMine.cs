/*
 * Moves the object 0.065 units along its local negative x each physics step, and destroys it once
 * DEAD is "True".
 */
using UnityEngine;

public class MoveMine : MonoBehaviour
{
    private float speed = 0.065f;

    private void FixedUpdate()
    {
        if (PlayerPrefs.GetString("DEAD") != "True")
        {
            Move_Mine();
        }

        else
        {
            Destroy(this.gameObject);
        }

    }


    private void Move_Mine()
    {
        transform.Translate(-speed, 0, 0);
    }
}
