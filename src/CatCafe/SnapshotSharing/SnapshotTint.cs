/*
 * Shows its GameObject while snapshot mode is active. It hides the GameObject when a snapshot is
 * ready and shows it again once the snapshot completes, then hides it when the mode exits.
 */
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.SnapshotSharing
{
  public class SnapshotTint : MonoBehaviour
  {
    private SnapshotModeManager _snapshotModeManager;

    /// <summary>
    /// Zenject calls this on injection, so the tint reacts only to events raised after that.
    /// </summary>
    [Inject]
    private void Initialize(SnapshotModeManager snapshotModeManager)
    {
      this._snapshotModeManager = snapshotModeManager;
      this._snapshotModeManager.OnSnapshotModeEntered += new SnapshotModeManager.SnapshotModeEnteredHandler(this.HandleSnapshotModeEntered);
      this._snapshotModeManager.OnSnapshotModeExited += new SnapshotModeManager.SnapshotModeExitedHandler(this.HandleSnapshotModeExited);
      this._snapshotModeManager.OnSnapshotReady += new SnapshotModeManager.OnSnapshotReadyHandler(this.HandleSnapshotReady);
      this._snapshotModeManager.OnSnapshotComplete += new SnapshotModeManager.OnSnapshotCompleteHandler(this.HandleShapshotCompleted);
    }

    public void HandleSnapshotModeEntered() => this.gameObject.SetActive(true);

    public void HandleSnapshotModeExited() => this.gameObject.SetActive(false);

    public void HandleSnapshotReady() => this.gameObject.SetActive(false);

    /// <summary>
    /// The fullCafe flag is ignored: the tint returns whatever kind of snapshot was taken.
    /// </summary>
    public void HandleShapshotCompleted(bool fullCafe) => this.gameObject.SetActive(true);
  }
}
