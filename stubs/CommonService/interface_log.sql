-- The stand-in's interface call log (CommonUtils.SaveIntetfaceInfo).
CREATE TABLE IF NOT EXISTS POS_INTERFACE_LOG (
    ID          SERIAL PRIMARY KEY,
    STOREID     VARCHAR(50),
    ORDERNO     VARCHAR(100),
    INTERFACEID VARCHAR(20),
    NAME        VARCHAR(100),
    REQ         TEXT,
    RES         TEXT,
    ERRCODE     VARCHAR(20),
    ERRMSG      TEXT,
    STATUS      INTEGER,
    ROWNO       VARCHAR(64),
    CREATED     TIMESTAMP NOT NULL DEFAULT now()
);
