-- Settings row for the stand-in platform on 127.0.0.1:8090: interface 903 for every store (FDBH -1).
INSERT INTO POS_INTERFACE (ID, FDBH, NAME, APPKEY, APPSECRET, URL, VAL1)
VALUES (903, -1, '样例商户', 'belmetra-demo', 'demo-secret', 'http://127.0.0.1:8090', 'http://127.0.0.1:8090/oauth/token');
