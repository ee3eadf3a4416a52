using System;

// Event delegates of the FTP client core (sbx200/FTPClientImpl.cs: OnProgress, OnControlSend/OnControlReceive/
// OnTextDataLine, OnCertificateValidate, OnListEntry, OnFileOperation, OnFileOperationResult). No file raises or
// subscribes them yet; their parameters are those of the FTP client component's events (sbx200bu), after the sender.
public delegate void sbx200nf(object sender, long total, long current, bool[] cancel);
public delegate void sbx200ng(object sender, string textLine);
public delegate void sbx200nh(object sender, string address, bool[] accept);
public delegate void sbx200ni(object sender, string filename);
public delegate void sbx200nj(object sender, int operation, string remotePath, string localPath, bool[] skip, bool[] cancel);
public delegate void sbx200nk(object sender, int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel);
