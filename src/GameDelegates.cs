// The game's shared callbacks (popup buttons, help and credits).

public delegate void DelegateOnInfoBtnPress();

public delegate void DelegateOnHelpPress();

public delegate void DelegateOnCreditFinished();
