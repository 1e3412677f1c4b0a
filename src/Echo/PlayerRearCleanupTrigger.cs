using UnityEngine;

namespace Echo
{
	/// <summary>
	/// The trigger of the "Player Rear Cleanup Trigger" prefab. It follows the player car at a set distance behind it,
	/// and what the player has passed and it reaches is handed on: a tile's "RoadExtents" child to
	/// RoadBuilder.CleanupBlock, traffic and barricades to the fodder spawner's died methods, pickups removed. Each is
	/// announced with "ObjectRearCleanedUp".
	/// </summary>
	public class PlayerRearCleanupTrigger : MonoBehaviour
	{
		[SerializeField]
		private float m_distanceBehind = 150f;

		void FixedUpdate()
		{
			CarScript player = EchoServiceLocator.singleton.PlayerCar;
			if (player == null) return;

			transform.position = new Vector3(0f, 0f, player.transform.position.z - m_distanceBehind);
		}

		void OnTriggerEnter(Collider _other)
		{
			GameObject passed = null;
			EndlessFodderSpawner fodderSpawner = EchoServiceLocator.singleton.FodderSpawner;

			if (_other.CompareTag("RoadExtents"))
			{
				passed = _other.transform.parent.gameObject;
				EchoServiceLocator.singleton.LaneBuilder.CleanupBlock(_other.gameObject);
				EchoSignalManager.Instance.EmitSignal<GameObject>("ObjectRearCleanedUp", passed);
				return;
			}

			CarScript car = _other.GetComponentInParent<CarScript>();
			if (car != null && fodderSpawner.FodderCars.Contains(car))
			{
				passed = car.gameObject;
				fodderSpawner.FodderDied(passed);
			}

			for (Transform t = _other.transform; passed == null && t != null; t = t.parent)
			{
				if (fodderSpawner.StaticHazards.Contains(t.gameObject))
				{
					passed = t.gameObject;
					fodderSpawner.StaticHazardDied(passed);
				}
			}

			if (passed == null)
			{
				Component pickup = _other.GetComponentInParent<AmmoPickupComp>();
				if (pickup == null) pickup = _other.GetComponentInParent<HealthPickupComp>();
				if (pickup == null) pickup = _other.GetComponentInParent<TATPickupComp>();
				if (pickup == null) return;
				passed = pickup.gameObject;
			}

			EchoServiceLocator.singleton.PrefabFactory.Exterminate(passed, 0f);
			EchoSignalManager.Instance.EmitSignal<GameObject>("ObjectRearCleanedUp", passed);
		}
	}
}
