-- The system domain and its first administrator (login "admin", password from psql's variable admin_password,
-- set by scripts/db-start from TELRARA_ADMIN_PASSWORD), so that the first sign-in is possible.
SELECT v_errorcode FROM telrara_createdomain(v_code => 'SYSTEM', v_name => 'System', v_createddate => localtimestamp,
    v_createdby => 'setup', v_modifieddate => localtimestamp, v_modifiedby => 'setup', v_profile => NULL) \gset
SELECT v_errorcode FROM telrara_createdomainlogin(v_domain => 'SYSTEM', v_login => 'admin', v_logintype => 0) \gset
SELECT v_errorcode FROM telrara_createauthuser(v_domain => 'SYSTEM', v_login => 'admin', v_passwordhash => md5(:'admin_password'),
    v_email => NULL, v_logintype => 0, v_status => 1) \gset
SELECT v_errorcode FROM telrara_createuser(v_domain => 'SYSTEM', v_code => 'admin', v_name => 'Administrator',
    v_createddate => localtimestamp, v_createdby => 'setup', v_modifieddate => localtimestamp, v_modifiedby => 'setup',
    v_status => 1, v_profile => NULL, v_login => 'admin', v_source => 0, v_issystem => 1, v_envid => NULL) \gset
-- The permissions that authorization grants ("read", "write"); no public call creates one.
SELECT v_errorcode FROM telrara_createpermission(v_domain => 'SYSTEM', v_code => 'read', v_accessobjecttypecode => NULL,
    v_name => 'Read', v_createddate => localtimestamp, v_createdby => 'setup', v_modifieddate => localtimestamp,
    v_modifiedby => 'setup', v_localcode => NULL, v_envid => NULL) \gset
SELECT v_errorcode FROM telrara_createpermission(v_domain => 'SYSTEM', v_code => 'write', v_accessobjecttypecode => NULL,
    v_name => 'Write', v_createddate => localtimestamp, v_createdby => 'setup', v_modifieddate => localtimestamp,
    v_modifiedby => 'setup', v_localcode => NULL, v_envid => NULL) \gset
