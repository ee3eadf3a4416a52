// Websocketserver's core is the glue's WebSocket server (WebSocketServerImpl, on the HTTP server core base sbx200cb).
global using sbx200g6 = global::SecureBlackbox.WebSocketServerImpl;
