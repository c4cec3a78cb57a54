using UnityEngine;

/// <summary>
/// Базовая структура для любого меню игры. это использует структуру системы контроллер экрана
/// 
/// </summary>
public class IScreen : MonoBehaviour {
    
    ScreenController.ScreenInput _cachedInput;

    /// <summary>
    /// Это интересная часть. С ним мы можем заблокировать некоторые объекты от главного эффекта. :) посмотрите на скрипт MatChange
    /// 
    /// Ture позволяет менять материалы только для активных окон
    /// false позволяет менять материалы только для неактивных окон
    /// </summary>
    public virtual bool Optimize { get { return false; } } // это может сделать оптимизацию. смотреть в описания
    
    /// <summary>
    /// способ включения экрана
    /// </summary>
    public virtual void Activate() { } 

    /// <summary>
    /// способ отключения экрана
    /// </summary>
    public virtual void Deactivate() { }


    public virtual void Preload() { }
    public virtual void OnPush() { }
    public virtual void OnPop() { }
    public virtual void OnDeactivate() { }
    public virtual void OnLoseFocus() { }

    // способ закрытия экрана

    public virtual void PopMe()
    {
        // A screen on top of the stack is popped in the normal way, and any other screen is taken
        // out of the stack by name. Screens are matched by GameObject name, so names have to be
        // unique.
        if (ScreenController.instance.currentScreen == name)
            ScreenController.instance.PopScreen();
        else
            ScreenController.instance.RemoveScreenFromStack(name);
    }

    public bool isCurrent
    {
        get { return ScreenController.instance.currentScreen == name; }
    }

    public ScreenController.ScreenInput input 
    {
        get
        {
            // The lookup is cached on first use. If the component is missing, the cache stays null
            // and the lookup is repeated on every access.
            if (_cachedInput == null)
                _cachedInput = GetComponent<ScreenController.ScreenInput>();
            return _cachedInput;
        }
    }
}
