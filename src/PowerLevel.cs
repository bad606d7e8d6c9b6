/*
 * Inspector-set data for one upgrade level: an ID, costs for speed, power, money and specs, and
 * the shotSpeed, shotIntens, bulletPower and earningMoney values set beside them.
 */
using UnityEngine;

public class PowerLevel : MonoBehaviour
{
    [SerializeField] public int ID;

    [Header("Speed")]
    [SerializeField] public int speedCost;
    [Header(" ")]
    [SerializeField] public float shotSpeed;
    [Header(" ")]
    [SerializeField] public float shotIntens;

    [Header("Power")]
    [SerializeField] public int powerCost;
    [Header(" ")]
    [SerializeField] public int bulletPower;

    [Header("Money")]
    [SerializeField] public int moneyCost;
    [Header(" ")]
    [SerializeField] public float earningMoney;

    [Header("Specs")]
    [SerializeField] public int specsCost;
}
