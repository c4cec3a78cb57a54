/*
 * Shows or hides the screen controller's child named Dashboard at Start, following dashboardShow;
 * nothing happens if there is no such child.
 */
using UnityEngine;

// display dashboard
public class DashboardState : MonoBehaviour {

    public bool dashboardShow = true;

    void Start() {
        var dashboard = ScreenController.instance.gameObject.GetFirstChildByName("Dashboard");
        if (dashboard)
        {
            dashboard.gameObject.SetActive(dashboardShow);
        }
    }
}
