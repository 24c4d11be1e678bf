/*
 * Moves this object along local z from APos to BPos after StartMove, showing its renderer only
 * during the move, then hides it and puts it back at APos.
 */
using UnityEngine;

public class MoveFromAtoB : Singleton<MoveFromAtoB>
{
    public Vector3 APos, BPos;

    Vector3 tempPos;
    float time;

    bool on;

    void Update()
    {
        if (on)
        {
            // The Lerp factor reaches 1 after 0.2 seconds, and Lerp clamps there, so z settles on
            // BPos.z.
            time += Time.deltaTime * 5;
            tempPos.z = Mathf.Lerp(APos.z, BPos.z, time);
            transform.localPosition = tempPos;

            if(tempPos.z >= BPos.z)
            {
                on = false;
                GetComponent<Renderer>().enabled = false;
                transform.localPosition = APos;
            }
        }
    }

    public void StartMove()
    {
        on = true;
        GetComponent<Renderer>().enabled = true;
        time = 0;
        tempPos = APos;
    }
}
