using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Angle and path maths for the board. Angles are y rotations in degrees: 0 looks up the board
/// (+z) and 90 to its right (+x), so a positive turn is a turn to the right.
/// </summary>
public static class CalculationHelper
{
    /// <summary>
    /// The y rotation that faces along a direction on the ice, in [0, 360). The height of the
    /// direction is ignored.
    /// </summary>
    public static float BerechneTranformRotation(Vector3 parRichtung)
    {
        float winkel = (float)(Math.Atan2(parRichtung.x, parRichtung.z) * 180.0 / Math.PI);
        if (winkel < 0f)
        {
            winkel += 360f;
        }
        return winkel;
    }

    /// <summary>
    /// How far to turn from one rotation to another in the given direction: positive and below
    /// 360 to the right, negative and above -360 to the left.
    /// </summary>
    public static float GetRotationDistanceBetween(float parVon, float parNach, bool parRechts)
    {
        float rechtsDistanz = ((parNach - parVon) % 360f + 360f) % 360f;
        if (parRechts)
        {
            return rechtsDistanz;
        }
        if (rechtsDistanz == 0f)
        {
            return 0f;
        }
        return rechtsDistanz - 360f;
    }

    /// <summary>
    /// The shorter of the two turns, in (-180, 180].
    /// </summary>
    public static float GetShortestRotationDistanceBetween(float parVon, float parNach)
    {
        float distanz = GetRotationDistanceBetween(parVon, parNach, true);
        if (distanz > 180f)
        {
            distanz -= 360f;
        }
        return distanz;
    }

    /// <summary>
    /// Lays a piece that is one unit long along its z axis from one point to another: centred
    /// between them, turned along the way and stretched to its length.
    /// </summary>
    public static void StueckZwischenPunkteLegen(Transform parStueck, Vector3 parVon, Vector3 parNach)
    {
        Vector3 weg = parNach - parVon;
        parStueck.localPosition = parVon + weg * 0.5f;
        parStueck.localEulerAngles = new Vector3(0f, BerechneTranformRotation(weg), 0f);
        parStueck.localScale = new Vector3(parStueck.localScale.x, parStueck.localScale.y, weg.magnitude);
    }

    /// <summary>
    /// Binary search in waypoints sorted by Timing, between the indices parVon and parBis. With
    /// parVorher it finds the last waypoint before the time, otherwise the first after it;
    /// parGleich lets a waypoint exactly at the time count. Times outside the range give its
    /// first or last index.
    /// </summary>
    public static int SchnelleSucheSpielerWegpunktTiming(bool parVorher, bool parGleich, float parZeit, List<SpielerWegpunkt> parWegpunkte, int parVon, int parBis)
    {
        if (parVon >= parBis)
        {
            return parVon;
        }

        if (parVorher)
        {
            int mitte = (parVon + parBis + 1) / 2;
            if (parWegpunkte[mitte].Timing < parZeit || (parGleich && parWegpunkte[mitte].Timing == parZeit))
            {
                return SchnelleSucheSpielerWegpunktTiming(parVorher, parGleich, parZeit, parWegpunkte, mitte, parBis);
            }
            return SchnelleSucheSpielerWegpunktTiming(parVorher, parGleich, parZeit, parWegpunkte, parVon, mitte - 1);
        }
        else
        {
            int mitte = (parVon + parBis) / 2;
            if (parWegpunkte[mitte].Timing > parZeit || (parGleich && parWegpunkte[mitte].Timing == parZeit))
            {
                return SchnelleSucheSpielerWegpunktTiming(parVorher, parGleich, parZeit, parWegpunkte, parVon, mitte);
            }
            return SchnelleSucheSpielerWegpunktTiming(parVorher, parGleich, parZeit, parWegpunkte, mitte + 1, parBis);
        }
    }
}
