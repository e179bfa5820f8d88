/*
 * Shows or hides the rip-fire icon, line and effects for a chosen disk and driver, tinting the
 * effects with the driver's rip-fire colour.
 */
using UnityEngine;

public class OpponentSelectRipFireController : MonoBehaviour {
	public GameObject Icon;
	public GameObject Line;
	public GameObject FlameContainer;
	public GameObject ExplosionContainer;
	public SpriteSheet FlameAnimation;
	public SpriteSheet ExplosionAnimation;
	public Fuse ExplosionFuse;

	private BladeDriver currDriver;

	public void UpdateParts(BladeDisk disk, BladeDriver driver) {
		// Update colors
        if (currDriver != null && currDriver == driver)
        {
            return;
        }
        currDriver = driver;

        bool diskIsRipfire = disk.RipFire;
		bool driverIsRipfire = driver.RipFire;

		// The explosion is switched off first; the rip-fire branch turns it on again, and
		// otherwise it stays hidden.
		ExplosionContainer.SetActive (false);
		if (diskIsRipfire || driverIsRipfire) {
			FlameAnimation.color = driver.RipfireColor;
			ExplosionAnimation.color = driver.RipfireColor;

			Icon.SetActive(true);
			Line.SetActive (true);
			FlameContainer.SetActive (true);

			ExplosionContainer.SetActive (true);
			ExplosionFuse.delay = 0;
		} else {
			Icon.SetActive(false);
			Line.SetActive (false);

			ExplosionFuse.delay = 0.3f;
		}
	}
		
	public void Open() {
		gameObject.SetActive (true);
	}

	public void Close() {
		gameObject.SetActive (false);
	}

}
