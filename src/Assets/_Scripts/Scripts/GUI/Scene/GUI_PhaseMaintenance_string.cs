/*
 * Fills the maintenance-phase labels with localized strings from L.str when the component wakes,
 * skipping any label left unassigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIPhaseMaintenanceString : MonoBehaviour {
    public Text total;
    public Text maintenance;
    public Text treasury;
    public Text disbandMessage;

    public void Awake() {
        if ( total != null ) total.text = L.str ( "TOTAL_" );
        if ( maintenance != null ) maintenance.text = L.str ( "MAINTENANCE_" );
        if ( treasury != null ) treasury.text = L.str ( "TREASURY_" );
        if ( disbandMessage != null ) disbandMessage.text = L.str ( "Select in remaining stacks, the units you want to disband._" );
    }

}
