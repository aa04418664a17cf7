-- System messages (luaFunction.getLuaString("textConfig/System", key)).
return {
    DISCONNECT_LOST = "The connection to the server was lost.",
    DISCONNECT_DATA_ERROR = "Could not reconnect to the server. Back to the login screen.",
    -- Seconds in the background after which the game goes back to the login screen.
    HOLD_BACKGROUND_TIME = "300",
}
