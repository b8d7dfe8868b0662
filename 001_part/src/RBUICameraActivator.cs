/*
 * Turns the UI camera on while the main camera's stack holds at least one material, and the
 * background camera while the background stack does. MaterialsListSizeChanged runs once from Start
 * and on every add or remove in either stack. It toggles each camera, takes that camera's layer
 * out of the main camera's culling mask while the camera is on and puts it back otherwise, and
 * points the UI canvas at whichever camera draws the UI.
 */
using UnityEngine;

public class RBUICameraActivator : MonoBehaviour
{
	public PostProcessingCustomStack MainCameraCustomPPStack;
	public PostProcessingCustomStack BGCameraCustomPPStack;

	public Camera MainCamera;
	public Camera BGCamera;
	public Camera UICamera;

	public Canvas UICanvas;

	private int _uiLayerValue;
	private int _backgroundLayerValue;

	public void Start()
	{
		// OnAdd and OnRemove are set in the stacks' Awake, which runs before this Start.
		MainCameraCustomPPStack.OnAdd.Register(MaterialsListSizeChanged);
		MainCameraCustomPPStack.OnRemove.Register(MaterialsListSizeChanged);

		BGCameraCustomPPStack.OnAdd.Register(MaterialsListSizeChanged);
		BGCameraCustomPPStack.OnRemove.Register(MaterialsListSizeChanged);

		// Layer indices become masks through 1 << index; for example, index 8 gives 256.
		_uiLayerValue = LayerMask.NameToLayer("UI");
		_backgroundLayerValue = LayerMask.NameToLayer("Background");

		// Sets the cameras to match the stacks before any list change happens.
		MaterialsListSizeChanged(null);
	}

	public void MaterialsListSizeChanged(Object mat)
	{
		bool _isActive = MainCameraCustomPPStack.ShaderCount >= 1;

		UICamera.gameObject.SetActive(_isActive);

		if (!_isActive)
		{
			MainCamera.cullingMask = MainCamera.cullingMask | (1 << _uiLayerValue);
		}
		else
		{
			MainCamera.cullingMask = MainCamera.cullingMask & ~(1 << _uiLayerValue);
		}

		UICanvas.worldCamera = _isActive ? UICamera : MainCamera;

		_isActive = BGCameraCustomPPStack.ShaderCount >= 1;
		BGCamera.gameObject.SetActive(_isActive);

		if (!_isActive)
		{
			MainCamera.cullingMask = MainCamera.cullingMask | (1 << _backgroundLayerValue);
		}
		else
		{
			MainCamera.cullingMask = MainCamera.cullingMask & ~(1 << _backgroundLayerValue);
		}
	}
}
