/*
 * Controls one battle unit: each enable targets the nearest living unit with the opposing tag,
 * then three coroutines share the fields target, distance and running. MoveToEnemy faces and
 * steers toward the target every frame and refreshes distance. AttackRoutine attacks whenever
 * distance is within the agent's stopping distance. CheckEnemyState calls Retarget while the
 * target is missing, dead or out of range. Damage lands at once by lowering the target's health
 * field, and the target's own MoveToEnemy sees the result. When no opponents remain, Retarget
 * reports the win or loss once for all units and stops this unit.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

/// <summary>
/// Each unit runs three loops (retarget check, movement, attack) that all stop once running turns
/// false.
/// </summary>
public class AIBehaviour : MonoBehaviour {

	/// <summary>
	/// Init copies health here, so the Inspector value of health becomes the starting maximum.
	/// </summary>
	[HideInInspector] public float maxhp;
	public float health;

	public Transform target;//current target for my AI unit

	[HideInInspector] public float speed;
	/// <summary>
	/// Mage, DarkMage, Priest and DarkPriest overwrite this on every attack; Ranged, Siege and
	/// Infernary keep the Inspector value.
	/// </summary>
	public int damage;
	/// <summary>
	/// For the Mage and Priest types AttackEnemy overwrites this before the wait that follows each
	/// attack, so the new value governs the very first interval.
	/// </summary>
	public float atkspeed;
	public AudioClip atkSfx;
	public AudioClip atkSecondarySfx;
	public enum CharacterType {Infernary, Mage, Ranged, Siege, Priest, DarkPriest, DarkMage};
	public CharacterType myCharType; // custom type of a character

	public GameObject fireball;
	public GameObject arrowPrefab;
	public GameObject siegeRock;

	private AudioSource audioSource;

    private Animator animator;//connects to the animator component

    private NavMeshAgent navAgent;

    /// <summary>
    /// Flipped on every attack so the unit alternates between two animation clips.
    /// </summary>
    private bool atk;
    [HideInInspector]public bool dead;

    [Range(20,70)]
    public float _angle = 30;

    GameObject[] enemies;//array

    /// <summary>
    /// Written by Retarget and MoveToEnemy. Read by the attack loop, the ranged-or-melee choice and
    /// Launch.
    /// </summary>
    float distance = 1000;

   	bool running = true;

   	IEnumerator check;
   	IEnumerator move;
   	IEnumerator attack;


   	/// <summary>
   	/// Static, so one flag is shared by every unit. Each enable clears it, which lets a new battle
   	/// report its result again.
   	/// </summary>
   	static bool once;

    private void OnEnable(){Init ();}

    void Init(){

    	once = false;

    	maxhp = health;

    	navAgent = GetComponent<NavMeshAgent>(); 
        audioSource = GetComponent<AudioSource> (); 
    	animator = GetComponent<Animator> ();


		// The enumerators are kept so StopCoroutine can stop these exact running instances on
		// death.
		check = CheckEnemyState (); 
		move = MoveToEnemy ();
		attack = AttackRoutine ();

    	// Runs before the loops start so MoveToEnemy has a target on its first frame.
    	Retarget();//determine target and set the distance

    	StartCoroutine (check); 
    	StartCoroutine (move); 
    	StartCoroutine (attack); 
    }

	IEnumerator CheckEnemyState(){

		while (running) {
			yield return null; 

			if (GameManager.instance.myGameState == GameManager.GameState.Playing) {

				// The out-of-range test makes this retarget repeatedly while approaching, so the
				// unit can switch to a closer opponent on the way.
				if (target == null || target.gameObject.GetComponent<AIBehaviour>().dead || distance > navAgent.stoppingDistance) 
				{
					// Throttles retargeting to about ten checks per second.
					yield return new WaitForSeconds (0.1f);
				
					Retarget ();
				}

			}

		}

	}

	IEnumerator AttackRoutine() {
				
		while (running) {
			yield return null;
			
			if (distance <= navAgent.stoppingDistance) {

				AttackEnemy ();

				// With a ranged Mage this waits 2 s between fireballs; the value depends on which
				// branch AttackEnemy took.
				yield return new WaitForSeconds (atkspeed);

			} 

		}

	}

	IEnumerator MoveToEnemy() {

		while (running) {

            
			if (GameManager.instance.myGameState == GameManager.GameState.Playing) {

                transform.LookAt(target);

                distance = Vector3.Distance(transform.position, target.position);

					navAgent.destination = target.position;

				// On death the other two loops stop, and clearing running ends this one after its yield. The
				// dead flag stops other units from picking this one. The 5 s delay leaves time for
				// the death animation.
				if (health <= 0) {

                    StopCoroutine (check);
                    StopCoroutine (attack);

					running = false;

					dead = true;
					animator.Play("death1");

                    navAgent.isStopped = true;
                    navAgent.enabled = false;


					Destroy (this.gameObject, 5);
				}
			}

			yield return null;

		} 

	}

	void AttackEnemy(){
        
        atk = !atk;
		if(myCharType == CharacterType.Mage){
			// Beyond 2 units the Mage casts; otherwise it strikes in melee with the secondary
			// sound.
			if(distance > 2){
				
				//ranged - short atkspeed long attackrange
				atkspeed = 2;

				damage = 30;

                audioSource.PlayOneShot (atkSfx);

				if (atk) {
					animator.Play ("atk1");
				} else {
					animator.Play ("atk2");
				}
				// The fireball appears 0.5 above the target and is removed after 1.5 s. It is only
				// visual, since damage is applied directly at the end of AttackEnemy.
				GameObject fire = Instantiate (fireball, new Vector3(target.transform.position.x, target.transform.position.y+0.5f, target.transform.position.z), Quaternion.identity);
				Destroy (fire, 1.5f);
				
			}else{
				//melee - short attackspeed short attackrange
				atkspeed = 1.5f;

				damage = 15;

                audioSource.PlayOneShot (atkSecondarySfx);

				if (atk) {
					animator.Play ("atkm1");
				} else {
					animator.Play ("atkm2");
				}
			

			}
		}

		if(myCharType == CharacterType.DarkMage){
			if(distance > 2){
				//ranged - short atkspeed long attackrange
				atkspeed = 1.5f;

				damage = 300;

                audioSource.PlayOneShot (atkSfx);

				if (atk) {
					animator.Play ("atk1");
				} else {
					animator.Play ("atk2");
				}

				GameObject fire = Instantiate (fireball, new Vector3(target.transform.position.x, target.transform.position.y+0.5f, target.transform.position.z), Quaternion.identity);
				Destroy (fire, 1.5f);
			}else{
				//melee - short attackspeed short attackrange
				atkspeed = 1.3f;

				damage = 120;

                audioSource.PlayOneShot (atkSecondarySfx);

				if (atk) {
					animator.Play ("atkm1");
				} else {
					animator.Play ("atkm2");
				}
			}
		}

		if(myCharType == CharacterType.Priest){
			if(distance > 2){
				
				//ranged - short atkspeed long attackrange
				atkspeed = 2;

				damage = 10;

                audioSource.PlayOneShot (atkSfx);

				if (atk) {
					animator.Play ("atk1");
				} else {
					animator.Play ("atk2");
				}
				GameObject fire = Instantiate (fireball, new Vector3(target.transform.position.x, target.transform.position.y+0.5f, target.transform.position.z-0.5f), Quaternion.identity);

				Destroy (fire, 1.5f);
				
			}else{
				//melee - short attackspeed short attackrange
				atkspeed = 1.5f;

				damage = 20;

                audioSource.PlayOneShot (atkSecondarySfx);

				if (atk) {
					animator.Play ("atkm1");
				} else {
					animator.Play ("atkm2");
				}
			}
		}

        if (myCharType == CharacterType.DarkPriest)
        {
            // DarkPriest switches to its ranged attack only beyond 3 units, not 2.
            if (distance > 3)
            {
                //ranged - short atkspeed long attackrange
                atkspeed = 0.8f;

                damage = 110;

                audioSource.PlayOneShot(atkSfx);

                if (atk) {
                    animator.Play("atk1");
                }
                else {
                    animator.Play("atk2");
                }
                GameObject fire = Instantiate(fireball, new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, target.transform.position.z - 0.5f), Quaternion.identity);

                Destroy(fire, 1.5f);

            }
            else
            {
                //melee - short attackspeed short attackrange
                atkspeed = 0.8f;

                damage = 60;

                audioSource.PlayOneShot(atkSecondarySfx);

                if (atk) {
                    animator.Play("atkm1");
                }
                else {
                    animator.Play("atkm2");
                }
            }
        }

        if (myCharType == CharacterType.Ranged){
			
			if (atk) {
				animator.Play ("atk1");
			} else {
				animator.Play ("atk2");
			}

			audioSource.PlayOneShot (atkSfx);

			// The arrow starts 0.7 above this unit and flies ballistically. Its hit has no effect
			// on health here.
			GameObject arr = Instantiate (arrowPrefab, new Vector3(transform.position.x, transform.position.y+0.7f, transform.position.z), Quaternion.identity);

			Launch (arr);


		}

		if(myCharType ==  CharacterType.Siege){

			if (atk) {
				animator.Play ("atk1");
			} else {
				animator.Play ("atk2");
			}

			audioSource.PlayOneShot (atkSfx);

			GameObject rock = Instantiate (siegeRock, new Vector3(transform.position.x, transform.position.y+1, transform.position.z), Quaternion.identity);

			Launch (rock);
		}

        if(myCharType ==  CharacterType.Infernary){

            if (atk) {
                animator.Play ("atk1");
            } else {
                animator.Play ("atk2");
            }

            audioSource.PlayOneShot (atkSfx);
        }

        // Every type deals its damage here, at the moment of the attack, whatever its projectile
        // does.
        target.gameObject.GetComponent<AIBehaviour>().health -= damage;
	}

	void Launch (GameObject projectile){

		Vector3 targetPos = target.position;

		projectile.transform.LookAt (targetPos);
	
		//launch speed for the given distance and angle
		float launchSpeed = Mathf.Sqrt (distance * -Physics.gravity.y / (Mathf.Sin (Mathf.Deg2Rad * _angle * 2)));
		//split into vertical and forward parts
		float Vy = launchSpeed * Mathf.Sin(Mathf.Deg2Rad * _angle);
		// The speed comes from the flat-ground range formula R = v² sin 2θ / g. For distance 10, g
		// 9.81 and angle 30: v = sqrt(10 × 9.81 / 0.866) ≈ 10.64, Vy ≈ 5.32, Vz ≈ 9.21.
		float Vz = launchSpeed * Mathf.Cos(Mathf.Deg2Rad * _angle);

		Vector3 localVelocity = new Vector3 (0f, Vy, Vz);
		// LookAt aimed the projectile's local z at the target, so this turns the forward and up
		// parts into a world velocity along that line.
		Vector3 globalVelocity = projectile.transform.TransformVector (localVelocity);

		projectile.GetComponent<Rigidbody> ().velocity = globalVelocity;

	}

	/// <summary>
	/// Does nothing in the BeforePlay state, so units stay idle until play starts.
	/// </summary>
	public void Retarget(){
			
		//if game state is before play then stop the whole retarget
		if (GameManager.instance.myGameState != GameManager.GameState.BeforePlay) {
					
			//if gameobject belongs to player then find enemies.
			if (this.gameObject.tag == "Player") { 
				enemies = GameObject.FindGameObjectsWithTag ("Enemy"); //enemy 
			} else if (this.gameObject.tag == "Enemy") {
				enemies = GameObject.FindGameObjectsWithTag ("Player"); //player
			}

			//set target as the closest enemy
			if (GetClosestEnemy (enemies) != null) {
				navAgent.destination = target.position;
				distance = Vector3.Distance (transform.position, target.position);

				// The walk animation plays only when the new target is out of attack range.
				if (distance >= navAgent.stoppingDistance) { //if destination isnt in attack range
					animator.Play ("walk");
				}

			} else {
				// Only the first unit to find no opponents calls GameWon or GameLost, with a 1 s
				// delay, based on its own tag.
				if (once == false) {
					
					Debug.Log ("Battle Over!");

					if (this.gameObject.tag == "Player") {  
						GameManager.instance.Invoke("GameWon",1);
					} else {
						GameManager.instance.Invoke("GameLost",1);
					}
					once = true;



				}

				// Ends this unit's loops and parks it idle with no target left.
				running = false;

				navAgent.isStopped = true;

				animator.Play ("idle");
			}
		}
	}

	GameObject GetClosestEnemy(GameObject[] enemies2){
		GameObject bestTarget = null;
		float closestDistance = Mathf.Infinity;
		Vector3 currentPosition = transform.position;

		foreach (GameObject potentialTarget in enemies2) {
			float distanceToTarget = Vector3.Distance (potentialTarget.transform.position, currentPosition);
			
			// Dead units are skipped. Strict less-than keeps the earlier of two equally distant
			// candidates.
			if (distanceToTarget < closestDistance && !potentialTarget.GetComponent<AIBehaviour>().dead) {
				bestTarget = potentialTarget;
				closestDistance = distanceToTarget;
			}
		}
		// When nothing qualifies, target is left as it was and null is returned.
		if (bestTarget != null) {
			target = bestTarget.transform; 
		} 
		return bestTarget;
	}
		

}
