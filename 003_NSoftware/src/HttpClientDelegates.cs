using System;

// Event delegates of the HTTP client cores: sbx200b5's OnProgress, OnRedirection, OnCertificateValidate, OnCookie and
// HTTPClient's OnDynamicDataNeeded. No file raises them (the cores report through their owner's Fire* calls); their
// parameters are those of the Httpclient/Restclient component events (sbx200b3/sbx200b2), after the sender.
public delegate void sbx200oy(object sender, long total, long current, bool[] cancel);
public delegate void sbx200oz(object sender, string oldURL, string[] newURL, bool[] allowRedirection);
public delegate void sbx200o0(object sender, string address, bool[] accept);
public delegate void sbx200o1(object sender, string cookieText);
public delegate void sbx200o2(object sender, int bytesNeeded);
