/*
 * An empty promo tile component with no behaviour of its own.
 */
using UnityEngine;

public class LobbyElementPromoScript : MonoBehaviour 
{
}
