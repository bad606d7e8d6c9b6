/*
 * Inspector-set data for one power card: an ID, speed and power levels, a dependency flag and two
 * multipliers, with no behaviour of its own.
 */
using UnityEngine;
using DG.Tweening;

public class PowerCardsSettings : MonoBehaviour
{
    [SerializeField] public int ID;
    [SerializeField] public int speedLevel;
    [SerializeField] public int powerLevel;
    [SerializeField] public bool dependFromPower;
    [SerializeField] public float intenceMultiplyer;
    [SerializeField] public float powerMultiplyer;

}
