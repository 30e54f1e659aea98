/*
 * An empty marker component; Hook revives only bodies that carry it.
 */
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;

namespace Broly {
	class BrolyRevive : MonoBehaviour
    {
    }
}
