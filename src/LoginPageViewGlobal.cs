using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login page of the Global edition: login and password fields filled from the saved
/// credentials, a "stay connected" toggle, the login button and the forgotten-password link.
/// </summary>
public class LoginPageViewGlobal : MonoBehaviour
{
	#region Serialized
	[SerializeField] private TMP_InputField _loginInputField;
	[SerializeField] private TMP_InputField _passwordInputField;
	[SerializeField] private Toggle _stayConnectedToggle;
	[SerializeField] private Button _loginButton;
	[SerializeField] private Button _forgetPasswordButton;
	[SerializeField] private GameObject _loginFailedMessage;
	[SerializeField] private bool _internationalVersion = false;
	#endregion

	/// <summary>
	/// The automatic login of "stay connected" is tried once per page, so a disconnection
	/// really shows the page.
	/// </summary>
	private bool _autoLoginDone = false;

	#region Mono
	private void Awake()
	{
		_loginButton.onClick.AddListener(OnClickLogin);
		_forgetPasswordButton.onClick.AddListener(OnClickForgetPassword);
		_stayConnectedToggle.onValueChanged.AddListener(OnValueChangedStayConnected);
	}

	private void OnEnable()
	{
		ShowHideLoginFailed(false);
		FillWithSavedCredentials();

		// The page is shown over the loading screen opened during the start.
		AbstractView.AbstractInstance.HideLoadingScreen();
	}

	private void Start()
	{
		if (!_autoLoginDone)
		{
			_autoLoginDone = true;
			if (_stayConnectedToggle.isOn && !string.IsNullOrEmpty(_loginInputField.text) && !string.IsNullOrEmpty(_passwordInputField.text))
			{
				OnClickLogin();
			}
		}
	}

	private void Update()
	{
		if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && AbstractView.AbstractInstance.Is3DClickable())
		{
			OnClickLogin();
		}
	}

	private void OnDestroy()
	{
		_loginButton.onClick.RemoveListener(OnClickLogin);
		_forgetPasswordButton.onClick.RemoveListener(OnClickForgetPassword);
		_stayConnectedToggle.onValueChanged.RemoveListener(OnValueChangedStayConnected);
	}
	#endregion

	#region Public
	public void OnClickLogin()
	{
		string login = _loginInputField.text != null ? _loginInputField.text.Trim() : string.Empty;
		string password = _passwordInputField.text != null ? _passwordInputField.text : string.Empty;

		if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
		{
			OnLoginFail();
			return;
		}

		ShowHideLoginFailed(false);
		ControlerGlobal.Instance.SaveStayConnected(_stayConnectedToggle.isOn);
		AbstractView.AbstractInstance.ShowLoadingScreen("");
		ControlerGlobal.Instance.TryLogin(login, password);
	}

	public void OnClickForgetPassword()
	{
		ControlerGlobal.Instance.OpenForgetPasswordUrl(_internationalVersion);
	}

	public void OnValueChangedStayConnected(bool value)
	{
		ControlerGlobal.Instance.SaveStayConnected(value);
	}

	/// <summary>
	/// Wrong login or password, or no answer from the server: the message is shown and the
	/// password is emptied.
	/// </summary>
	public void OnLoginFail()
	{
		ShowHideLoginFailed(true);
		_passwordInputField.text = string.Empty;
	}
	#endregion

	#region Private
	private void FillWithSavedCredentials()
	{
		List<string> saved = ControlerGlobal.Instance.GetSavedLoginAndPassword();
		if (saved.Count >= 2)
		{
			_loginInputField.text = saved[0];
			_passwordInputField.text = saved[1];
		}
		_stayConnectedToggle.SetIsOnWithoutNotify(ControlerGlobal.Instance.GetSavedStayConnectedValue());
	}

	private void ShowHideLoginFailed(bool show)
	{
		_loginFailedMessage.SetActive(show);
	}
	#endregion
}
