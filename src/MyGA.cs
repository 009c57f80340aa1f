/*
 * Holds an Inspector-assigned GoogleAnalyticsV4 reference for other components to reach.
 */
using UnityEngine;

public class MyGA : MonoBehaviour {

    public GoogleAnalyticsV4 googleAnalytics;
}
