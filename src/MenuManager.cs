/*
 * Switches the game's menu panels, and chooses which control overlay is shown, gyro or buttons. A
 * menu marked as pop-up opens on top of whatever is open; any other menu hides all the rest.
 */
using UnityEngine;
using System;


public class MenuManager : SingletonMonoBehaviour<MenuManager>
{
    [SerializeField]
    private MenuUnit[] _menuUnits;

    [SerializeField]
    private GameObject GyroGUI;
	
	[SerializeField]
    private GameObject ButtonGUI;

    public void ChangeControlGUI(int inputType)
    {
        switch (inputType)
        {
            // Input type 0 shows the gyro overlay and 1 the button overlay; any other value leaves
            // both as they are.
            case 0: GyroGUI.SetActive(true); ButtonGUI.SetActive(false); break;
            case 1: GyroGUI.SetActive(false); ButtonGUI.SetActive(true); break;
        }
    }

    public int RacePlace { get; set; }

    /// <summary>
    /// Показывает меню под индексом i
    /// </summary>
    public void ShowMenu(int i)
    {
        // Show returns the pop-up flag. Opening a normal menu, say menu 2 of 5, hides menus 0, 1,
        // 3 and 4.
        if (!_menuUnits[i].Show())
        {
            for (int j = 0; j < _menuUnits.Length; j++)
            {
                if (i != j)
                {
                    _menuUnits[j].Hide();
                }
            }
        }
    }

    /// <summary>
    /// Скрывает меню под индексом i
    /// </summary>
    public void HideMenu(int i)
    {
        _menuUnits[i].Hide();
    }

    [Serializable]
    public class MenuUnit
    {
        [SerializeField]
        private string _name;

        [SerializeField]
        private GameObject _menuGO;

        [SerializeField]
        private bool _isPopUp;

        public bool Show()
        {
            _menuGO.SetActive(true);
            return _isPopUp;
        }

        public void Hide()
        {
            _menuGO.SetActive(false);
        }
    }
}
