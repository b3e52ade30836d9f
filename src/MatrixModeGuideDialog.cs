/*
 * Shows the step-by-step tutorial dialogs for the letter-grid mode. ShowGuideDialog takes a step
 * number from 1 to 5 and opens the dialog for that step by name. For the guided steps it limits
 * touch to the target cells, frames them with masks and, in steps 1 to 3, moves a hand across
 * them. Step 1 turns the grid's guideShowing flag on and step 4 turns it off. The owner is stored
 * on the dialog so that OnBackPressed can report a back press after dismissing.
 */
using UnityEngine;

public class MatrixModeGuideDialog : GeneralDialog {

	private MatrixModeMain mMatrixModeMain;

    /// <summary>
    /// Index 0 is empty so the step number indexes its dialog name directly; step 3 maps to
    /// MatrixModeGuide3.
    /// </summary>
    private static readonly string[] GUIDE_DIALOGS = {
        string.Empty,
        "MatrixModeGuide1", 
        "MatrixModeGuide2", 
        "MatrixModeGuide3", 
        "MatrixModeGuide4", 
        "MatrixModeGuide5"
    };

    /// <summary>
    /// A state outside 1 to 5 matches no case, shows nothing and returns null.
    /// </summary>
    public static MatrixModeGuideDialog ShowGuideDialog(int state, MatrixModeMain matrixModeMain, LetterMatrix letterMatrix, OnDialogClickDelegate onClick) {
		MatrixModeGuideDialog dialog = null;
		GameMain gameMain = matrixModeMain.m_GameMain;
        switch (state) {
            case 1: {
                    letterMatrix.guideShowing = true;
                    letterMatrix.SetCellTouchable(5, 1);
					letterMatrix.SetCellTouchable(5, 2);
					letterMatrix.SetCellTouchable(5, 3);
					letterMatrix.SetCellTouchable(5,4);

                    dialog = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
					RectTransform first1 = letterMatrix.GetCell(5, 1);
					RectTransform first4 = letterMatrix.GetCell(5, 4);						
					// Top and left edges come from the first cell and right and bottom edges from
					// the last, so the masks bound the run of cells from (5,1) to (5,4).
					dialog.AddMask(first1, Vector2.zero, MaskType.Top);
                    dialog.AddMask(first1, Vector2.zero, MaskType.Left);
                    dialog.AddMask(first4, Vector2.zero, MaskType.Right);
                    dialog.AddMask(first4, Vector2.zero, MaskType.Bottom);

                    GameObject hand = SceneUtil.FindChild(dialog.gameObject, "hand");
                    // Each cell centre goes from the cell's local rect to world space and then
                    // into the hand's local space, so the hand moves in its own coordinates.
                    Vector3 firstPos1 = hand.transform.InverseTransformPoint(first1.TransformPoint(first1.rect.center));
                    Vector3 firstPos2 = hand.transform.InverseTransformPoint(first4.TransformPoint(first4.rect.center));
                    // The hand goes from the first cell to the last in one second after a
                    // half-second delay. Sequence is then given this move, a bare one-second tween
                    // and the same move again.
                    TranslateAnimation translate1 = new TranslateAnimation(firstPos1.x, firstPos1.y, firstPos2.x, firstPos2.y);
                    translate1.startDelay = 0.5f;
                    translate1.duration = 1f;
                    TweenAnimation tween = new TweenAnimation();
                    tween.duration = 1f;
                    TweenAnimation.Sequence(translate1, tween, translate1);

                    translate1.Start(hand);
                    break;
                }
            case 2: {
                    //enable目标cell的触摸
					letterMatrix.SetCellTouchable(4, 1);
					letterMatrix.SetCellTouchable(4, 2);
					letterMatrix.SetCellTouchable(4, 3);

                    dialog = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                    RectTransform second1 = letterMatrix.GetCell(4, 1);
                    RectTransform second2 = letterMatrix.GetCell(4, 3);
                    dialog.AddMask(second1, Vector2.zero, MaskType.Top);
                    dialog.AddMask(second1, Vector2.zero, MaskType.Left);
                    dialog.AddMask(second2, Vector2.zero, MaskType.Right);
                    dialog.AddMask(second2, Vector2.zero, MaskType.Bottom);
                    GameObject hand = SceneUtil.FindChild(dialog.gameObject, "hand");
                    // Unlike step 1, the hand starts at (4,3) and moves back to (4,1).
                    Vector3 secondPos1 = hand.transform.InverseTransformPoint(second2.TransformPoint(second2.rect.center));
                    Vector3 secondPos2 = hand.transform.InverseTransformPoint(second1.TransformPoint(second1.rect.center));
                    TranslateAnimation translate = new TranslateAnimation(secondPos1.x, secondPos1.y, secondPos2.x, secondPos2.y);
                    translate.startDelay = 0.5f;
                    translate.duration = 1f;
                    TweenAnimation tween = new TweenAnimation();
                    tween.duration = 1f;
                    TweenAnimation.Sequence(translate, tween, translate);

                    translate.Start(hand);
                    
                    break;
                }
            case 3: {
                    //enable目标cell的触摸
                    letterMatrix.SetCellTouchable(3, 2);
                    letterMatrix.SetCellTouchable(2, 3);
					letterMatrix.SetCellTouchable(1, 3);
					letterMatrix.SetCellTouchable(0, 4);

                    dialog = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                    //第一个箭头的位置
                    RectTransform third = letterMatrix.GetCell(3, 2);
                    RectTransform thirdR1 = letterMatrix.GetCell(2, 3);
					RectTransform thirdR2 = letterMatrix.GetCell(1, 3);
					RectTransform thirdR3 = letterMatrix.GetCell(0, 4);
                    // Only the first cell gets a top mask and only the last gets a bottom mask,
                    // while each cell gets left and right masks. This traces the stepped path
                    // instead of one rectangle.
                    dialog.AddMask(third, Vector2.zero, MaskType.Top);
                    dialog.AddMask(third, Vector2.zero, MaskType.Left);
                    dialog.AddMask(third, Vector2.zero, MaskType.Right);
					dialog.AddMask(thirdR1, Vector2.zero, MaskType.Left);
                    dialog.AddMask(thirdR1, Vector2.zero, MaskType.Right);
					dialog.AddMask(thirdR2, Vector2.zero, MaskType.Left);
                    dialog.AddMask(thirdR2, Vector2.zero, MaskType.Right);
                    dialog.AddMask(thirdR3, Vector2.zero, MaskType.Left);
                    dialog.AddMask(thirdR3, Vector2.zero, MaskType.Right);
					dialog.AddMask(thirdR3, Vector2.zero, MaskType.Bottom);
                    
                    GameObject hand = SceneUtil.FindChild(dialog.gameObject, "hand");
                    Vector3 Pos1 = hand.transform.InverseTransformPoint(third.TransformPoint(third.rect.center));
                    Vector3 Pos2 = hand.transform.InverseTransformPoint(thirdR1.TransformPoint(thirdR1.rect.center));
					Vector3 Pos3 = hand.transform.InverseTransformPoint(thirdR2.TransformPoint(thirdR2.rect.center));
					Vector3 Pos4 = hand.transform.InverseTransformPoint(thirdR3.TransformPoint(thirdR3.rect.center));
                    
                    // Three 0.6-second legs follow the path from cell to cell, so one pass takes
                    // 1.8 seconds before the one-second tween.
                    TranslateAnimation translate1 = new TranslateAnimation(Pos1.x, Pos1.y, Pos2.x, Pos2.y);
                    translate1.duration = 0.6f;
					TranslateAnimation translate2 = new TranslateAnimation(Pos2.x, Pos2.y, Pos3.x, Pos3.y);
                    translate2.duration = 0.6f;
					TranslateAnimation translate3 = new TranslateAnimation(Pos3.x, Pos3.y, Pos4.x, Pos4.y);
                    translate3.duration = 0.6f;
                    TweenAnimation tween = new TweenAnimation();
                    tween.duration = 1f;
                    TweenAnimation.Sequence(translate1, translate2, translate3, tween, translate1);
                    // The start delay is set on the first leg only, after the chain is built and
                    // just before it starts.
                    translate1.startDelay = 0.5f;
                    translate1.Start(hand);

                    break;
                }
            //操作已完成 提示可以进行自由组词了
            case 4: {
                    // Clearing guideShowing here ends the guided steps; this step enables no cells
                    // and animates no hand.
                    letterMatrix.guideShowing = false;

                    dialog = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;

                    // The whole letter area is framed instead of single cells.
                    RectTransform rect = letterMatrix.GetLettersRect();
                    dialog.AddMask(rect, Vector2.zero, MaskType.Top);
                    dialog.AddMask(rect, Vector2.zero, MaskType.Left);
                    dialog.AddMask(rect, Vector2.zero, MaskType.Right);
                    dialog.AddMask(rect, Vector2.zero, MaskType.Bottom);

                    break;
                }
            case 5: {
                    dialog = GeneralDialog.ShowGeneralDialog(GUIDE_DIALOGS[state], gameMain, onClick) as MatrixModeGuideDialog;
                    break;
                }
        }

		// Null when no case matched, so no owner is stored.
		if (dialog != null) {
			dialog.mMatrixModeMain = matrixModeMain;
		}

        return dialog;
    }

    /// <summary>
    /// The dialog is dismissed before the owner is notified. mMatrixModeMain stays null if
    /// ShowGuideDialog did not set it, and then only the dismiss happens.
    /// </summary>
    public override void OnBackPressed() {
        Dissmiss ();
		if (mMatrixModeMain != null) {
			mMatrixModeMain.OnGuideDialogBackPressed ();
		}
    }
}
