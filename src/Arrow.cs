using UnityEngine;

public class Arrow : MonoBehaviour
{
    // this is the attached script for the arrow prefab unit

    public bool orc; //orc check on the prefab indicator

    void Update() //point the arrow along its flight direction
    {
        Vector3 dir = GetComponent<Rigidbody>().velocity;

        transform.rotation = Quaternion.LookRotation(dir);
    }

    //ignore the collision if the arrow hit a wrong target
    void OnTriggerEnter(Collider other)
    {

        // A non-orc arrow passes through Player-tagged colliders and is destroyed by anything
        // else. An orc arrow does the same with Enemy.
        if(other.tag != "Player" && !orc)
        {

            Destroy(this.gameObject);
        }

        else if (other.tag != "Enemy" && orc)
        {
            Destroy(this.gameObject);
        }
    }


}
