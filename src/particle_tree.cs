/*
 * Keeps two particle systems stopped at start and plays both of them when Hit is received.
 */
using UnityEngine;
public class particle_tree : MonoBehaviour
{
	public ParticleSystem par; public ParticleSystem par2;
	void Start()
	{
		par.Stop();
		par2.Stop();
	}
	public void Hit()
	{ par.Play(); par2.Play(); }
}
