-- MariaDB DDL (sql_mode=ORACLE, lower_case_table_names=1) for the CRM3_0.Model entities of helper model1
-- (XF_VIP*, XF_BONUS*, XF_RULE*, EB_* except EB_ITEM_*, XF_VIPGAME*, XF_VIPLARGESS*) and the other tables of those
-- prefixes that the library's own SQL names. Columns: the entity properties plus the columns that SQL uses.

-- 会员主档
CREATE TABLE xf_vip (
  xf_vipcode varchar(200),
  eb_birthday datetime,
  eb_birthmmdd varchar(200),
  eb_cardtype varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_defaultmobile varchar(200),
  eb_isspecial varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_qu varchar(200),
  eb_sheng varchar(200),
  eb_shi varchar(200),
  eb_source varchar(200),
  xf_active varchar(200),
  xf_address1 varchar(200),
  xf_address2 varchar(200),
  xf_birthdaydd decimal(18,4),
  xf_birthdaymm decimal(18,4),
  xf_birthdayyyyy decimal(18,4),
  xf_constellation varchar(200),
  xf_educationlevel varchar(200),
  xf_incomerange varchar(200),
  xf_job varchar(200),
  xf_postal varchar(200),
  xf_remark varchar(200),
  xf_sex varchar(200),
  xf_surname varchar(200),
  xf_telephone varchar(200),
  xf_vipemail varchar(200),
  xf_vipid varchar(200),
  xf_zodiac varchar(200),
  eb_isdelete varchar(200) DEFAULT '0',
  PRIMARY KEY (xf_vipcode)
);

-- 会员卡（每个商圈一张）
CREATE TABLE xf_vipcardlist (
  xf_vipcardno varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_effectbonus decimal(18,4),
  eb_extend_vipcode varchar(200),
  eb_isfreeze varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_source_code varchar(200),
  xf_effectdate datetime,
  xf_expirydate datetime,
  xf_grade varchar(200),
  xf_jointdate datetime,
  xf_password varchar(200),
  xf_vipcardtype varchar(200),
  xf_vipcode varchar(200),
  xf_vipcardid varchar(200),
  eb_amount decimal(18,4),
  eb_count decimal(18,4),
  eb_lastconsume_datetime datetime,
  PRIMARY KEY (xf_vipcardno)
);

-- 会员群组
CREATE TABLE xf_vipgroup (
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_vipcode)
);

-- 会员号前缀及流水号
CREATE TABLE xf_vipprefix (
  eb_prefix varchar(200),
  eb_serialno varchar(200),
  PRIMARY KEY (eb_prefix)
);

-- 会员手机号列表
CREATE TABLE xf_vipmobilelist (
  eb_mobile varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_vipcode varchar(200),
  eb_defaultmobile varchar(200),
  PRIMARY KEY (eb_mobile)
);

-- 会员多媒体（社交账号/OpenID）列表
CREATE TABLE xf_vipmedialist (
  xf_vipcode varchar(200),
  xf_mediabusinessid varchar(200),
  xf_type varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_group1 varchar(200),
  eb_group10 varchar(200),
  eb_group2 varchar(200),
  eb_group3 varchar(200),
  eb_group4 varchar(200),
  eb_group5 varchar(200),
  eb_group6 varchar(200),
  eb_group7 varchar(200),
  eb_group8 varchar(200),
  eb_group9 varchar(200),
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mediaid varchar(200),
  xf_remark varchar(200),
  PRIMARY KEY (xf_vipcode, xf_mediabusinessid, xf_type)
);

-- 会员合并记录
CREATE TABLE xf_vipmergelist (
  xf_bemergevipcode varchar(200),
  eb_createby varchar(200),
  xf_mergevipcode varchar(200),
  xf_remark varchar(200),
  PRIMARY KEY (xf_bemergevipcode)
);

-- 会员资料变更流水
CREATE TABLE xf_vipledger (
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_mallid varchar(200),
  eb_remark varchar(200),
  xf_grade varchar(200),
  xf_original varchar(200),
  xf_original_cardno varchar(200),
  xf_original_effectdate datetime,
  xf_reason varchar(200),
  xf_target varchar(200),
  xf_target_cardno varchar(200),
  xf_target_expirydate datetime,
  xf_txtype varchar(200),
  xf_vipcode varchar(200)
);

-- 会员资料修改日志（逐字段）
CREATE TABLE xf_vip_updataledger (
  xf_ledgerid varchar(200),
  xf_txtype varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  xf_original varchar(200),
  xf_target varchar(200),
  PRIMARY KEY (xf_ledgerid, xf_txtype)
);

-- 会员MAC地址
CREATE TABLE xf_vipmacaddress (
  xf_macaddress varchar(200),
  eb_create_datetime datetime,
  eb_lastmodify_datetime datetime,
  xf_mallid varchar(200),
  xf_mobile varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_macaddress)
);

-- 会员MAC地址在合作方的次数记录
CREATE TABLE xf_vipmactimes (
  xf_macaddress varchar(200),
  xf_mallid varchar(200),
  xf_times decimal(18,4),
  xf_txdate datetime,
  xf_vipcode varchar(200)
);

-- 会员等级
CREATE TABLE xf_vipgrade (
  xf_grade varchar(200),
  xf_continuedamt decimal(18,4),
  xf_daystandardamt decimal(18,4),
  xf_daystandardbonus decimal(18,4),
  xf_defaultamt decimal(18,4),
  xf_defaultbonus decimal(18,4),
  xf_desci varchar(200),
  xf_effective_date datetime,
  xf_monthstandardamt decimal(18,4),
  xf_monthstandardbonus decimal(18,4),
  xf_period decimal(18,4),
  xf_seq decimal(18,4),
  xf_standardamt decimal(18,4),
  xf_standardbonus decimal(18,4),
  eb_circleid varchar(200),
  xf_discount decimal(18,4),
  PRIMARY KEY (xf_grade)
);

-- 等级业态积分比例
CREATE TABLE xf_vipgradecatalog (
  xf_grade varchar(200),
  xf_catalogcode varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_grade, xf_catalogcode)
);

-- 等级品类积分比例
CREATE TABLE xf_vipgradecategory (
  xf_grade varchar(200),
  eb_categoryid varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_grade, eb_categoryid)
);

-- 等级店铺积分比例
CREATE TABLE xf_vipgradestore (
  xf_grade varchar(200),
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  PRIMARY KEY (xf_grade, eb_storeid)
);

-- 会员等级升级标准
CREATE TABLE xf_vipgrade_upgrade (
  xf_upgrade_id varchar(200),
  eb_circleid varchar(200),
  eb_upgrade_effectdate datetime,
  eb_upgrade_expirationdate datetime,
  xf_data_format varchar(200),
  xf_desci varchar(200),
  xf_grade varchar(200),
  xf_isjumpgrade varchar(200),
  xf_qty decimal(18,4),
  xf_upgradeamt decimal(18,4),
  xf_upgradebonus decimal(18,4),
  xf_upgrade_type varchar(200),
  xf_upgrade_order varchar(200),
  xf_seq decimal(18,4),
  PRIMARY KEY (xf_upgrade_id)
);

-- 积分流水
CREATE TABLE xf_bonusledger (
  xf_bonusledgerid varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_effectdate datetime,
  eb_expirydate datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_payamount decimal(18,4),
  eb_paybonus decimal(18,4),
  eb_rulebonus decimal(18,4),
  eb_rulecode varchar(200),
  eb_storeid varchar(200),
  xf_action varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  xf_docno varchar(200),
  xf_gameid varchar(200),
  xf_game_ledgerid varchar(200),
  xf_grade varchar(200),
  xf_largessid varchar(200),
  xf_parent_docno varchar(200),
  xf_parent_storeid varchar(200),
  xf_parent_tillid varchar(200),
  xf_parent_transactionid varchar(200),
  xf_parent_txdate datetime,
  xf_reasoncode varchar(200),
  xf_remark varchar(200),
  xf_salesgiftid varchar(200),
  xf_salesgift_ledgerid varchar(200),
  xf_source_id varchar(200),
  xf_ticketid varchar(200),
  xf_tillid varchar(200),
  xf_transactionid varchar(200),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_bonusledgerid)
);

-- 积分流水对应的促销积分规则
CREATE TABLE xf_bonusledger_bonusrule (
  xf_bonusledgerid varchar(200),
  eb_rulecode varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_expirydate datetime,
  eb_mallid varchar(200),
  eb_rulebonus decimal(18,4),
  eb_storeid varchar(200),
  xf_amount decimal(18,4),
  xf_docno varchar(200),
  xf_grade varchar(200),
  xf_parent_docno varchar(200),
  xf_parent_storeid varchar(200),
  xf_parent_tillid varchar(200),
  xf_parent_transactionid varchar(200),
  xf_parent_txdate datetime,
  xf_remark varchar(200),
  xf_tillid varchar(200),
  xf_transactionid varchar(200),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (xf_bonusledgerid, eb_rulecode)
);

-- 积分池
CREATE TABLE xf_bonuspool (
  eb_id varchar(200),
  eb_circleid varchar(200),
  eb_create_datetime datetime,
  eb_effectdate datetime,
  eb_expirydate datetime,
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  xf_bonus decimal(18,4),
  xf_bonus_ori decimal(18,4),
  xf_reasoncode varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_id)
);

-- 积分池扣减明细
CREATE TABLE xf_bonuspool_detail (
  eb_id varchar(200),
  eb_circleid varchar(200),
  eb_expirydate datetime,
  eb_mallid varchar(200),
  eb_originmallid varchar(200),
  eb_storeid varchar(200),
  xf_bonus decimal(18,4),
  xf_bonusledgerid varchar(200),
  xf_bonuspool_id varchar(200),
  xf_docno varchar(200),
  xf_reasoncode varchar(200),
  xf_tillid varchar(200),
  xf_txdatetime datetime,
  xf_vipcode varchar(200),
  PRIMARY KEY (eb_id)
);

-- 积分池负积分流水
CREATE TABLE xf_bonuspool_negativeledger (
  eb_circleid varchar(200),
  eb_crateby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_mallid varchar(200),
  eb_storeid varchar(200),
  xf_action varchar(200),
  xf_bonus decimal(18,4),
  xf_docno varchar(200),
  xf_grade varchar(200),
  xf_reasoncode varchar(200),
  xf_tillid varchar(200),
  xf_txdate datetime,
  xf_txdatetime datetime,
  xf_vipcardno varchar(200),
  xf_vipcode varchar(200)
);

-- 积分抵现规则
CREATE TABLE xf_bonusworth (
  xf_bonusworthid varchar(200),
  eb_isdelete varchar(200) DEFAULT '0',
  eb_desci varchar(200),
  eb_effect_datetime datetime,
  eb_expirydate datetime,
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  xf_isreview varchar(200),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  xf_seq decimal(18,4),
  xf_grade varchar(200),
  eb_mallid varchar(200),
  eb_circleid varchar(200),
  xf_remark varchar(200),
  eb_basebonus decimal(18,4),
  eb_basebonus_to_amount decimal(18,4),
  eb_bonus_incremental decimal(18,4),
  eb_basebonus_singlemax_amount decimal(18,4),
  PRIMARY KEY (xf_bonusworthid)
);

-- 规则主档（积分规则、满赠、礼品兑换、券规则等共用）
CREATE TABLE xf_rulemain (
  xf_ruleid varchar(200),
  eb_birthflag varchar(200),
  eb_birthmmflag varchar(200),
  eb_birthweekflag varchar(200),
  eb_circleid varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_daynum varchar(200),
  eb_isdelete varchar(200) DEFAULT '0',
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  eb_logic varchar(200),
  eb_mallid varchar(200),
  eb_performtype varchar(200),
  eb_qoh decimal(18,4),
  eb_qty decimal(18,4),
  eb_sales_effectdate datetime,
  eb_sales_expirationdate datetime,
  eb_week varchar(200),
  xf_antireviewby varchar(200),
  xf_antireviewby_datetime datetime,
  xf_count_day decimal(18,4),
  xf_count_max decimal(18,4),
  xf_count_month decimal(18,4),
  xf_count_year decimal(18,4),
  xf_fromdate datetime,
  xf_grade varchar(200),
  xf_isdailysales varchar(200),
  xf_ismultiplesheets varchar(200),
  xf_isreview varchar(200),
  xf_reviewby varchar(200),
  xf_reviewby_datetime datetime,
  xf_ruledesci varchar(200),
  xf_seq decimal(18,4),
  xf_sex varchar(200),
  xf_shippingtime varchar(200),
  xf_todate datetime,
  xf_vipcondition varchar(200),
  eb_type varchar(200),
  eb_involvemallid varchar(200),
  eb_expirydate datetime,
  xf_fromvipcardno varchar(200),
  xf_tovipcardno varchar(200),
  PRIMARY KEY (xf_ruleid)
);

-- 规则与券的对应
CREATE TABLE xf_rulemain_ticket (
  xf_ruleid varchar(200),
  xf_ticketid varchar(200),
  PRIMARY KEY (xf_ruleid, xf_ticketid)
);

-- 规则的适用范围集合（店铺、业态、品类、项目、物品等）
CREATE TABLE xf_rulecollection (
  xf_rulecollectionid varchar(200),
  eb_sendtype varchar(200),
  xf_collecttype varchar(200),
  xf_seq decimal(18,4),
  xf_ruleid varchar(200),
  xf_ncode varchar(200),
  xf_active varchar(200),
  xf_amount decimal(18,4),
  xf_bonus decimal(18,4),
  eb_bonusrate decimal(18,4),
  eb_addbonus decimal(18,4),
  xf_discount decimal(18,4),
  eb_sendcode varchar(200),
  eb_sendnum decimal(18,4),
  xf_frmvalue varchar(200),
  xf_tovalue varchar(200),
  xf_count decimal(18,4),
  xf_lessbonus decimal(18,4),
  PRIMARY KEY (xf_rulecollectionid)
);

-- 项目
CREATE TABLE eb_mall (
  eb_mallid varchar(200),
  eb_circleid varchar(200),
  eb_name varchar(200),
  PRIMARY KEY (eb_mallid)
);

-- 店铺
CREATE TABLE eb_store (
  eb_storeid varchar(200),
  eb_catalogid varchar(200),
  eb_mallid varchar(200),
  is_warehouse varchar(200),
  eb_name varchar(200),
  eb_categoryid varchar(200),
  eb_floorid varchar(200),
  eb_brandid varchar(200),
  PRIMARY KEY (eb_storeid)
);

-- 业态
CREATE TABLE eb_catalog (
  eb_catalogid varchar(200),
  eb_desc varchar(200),
  PRIMARY KEY (eb_catalogid)
);

-- 品类
CREATE TABLE eb_category (
  eb_categoryid varchar(200),
  eb_desc varchar(200),
  PRIMARY KEY (eb_categoryid)
);

-- 供应商
CREATE TABLE eb_supplier (
  eb_supplier_id varchar(200),
  eb_name varchar(200),
  PRIMARY KEY (eb_supplier_id)
);

-- 系统参数
CREATE TABLE eb_params (
  str_key varchar(200),
  str_value varchar(200),
  PRIMARY KEY (str_key)
);

-- 自定义日期
CREATE TABLE eb_customdate (
  eb_date varchar(200),
  eb_calendartype varchar(200),
  PRIMARY KEY (eb_date, eb_calendartype)
);

-- 日期对照表（生肖）
CREATE TABLE eb_dmtable_date (
  eb_from datetime,
  eb_zodiac varchar(200),
  PRIMARY KEY (eb_from)
);

-- 异常记录
CREATE TABLE eb_exception (
  eb_id varchar(200),
  eb_api_name varchar(200),
  eb_code varchar(200),
  eb_content varchar(4000),
  eb_entrance varchar(200),
  eb_exname varchar(200),
  eb_func varchar(200),
  eb_funcclass varchar(200),
  eb_group varchar(200),
  eb_guess varchar(4000),
  eb_line varchar(200),
  eb_nickname varchar(200),
  eb_path varchar(1000),
  eb_solution varchar(4000),
  eb_user varchar(200),
  PRIMARY KEY (eb_id)
);

-- 用户
CREATE TABLE eb_userinfo (
  str_user_code varchar(200),
  eb_datapermit varchar(200),
  int_level int,
  str_login_name varchar(200),
  PRIMARY KEY (str_user_code)
);

-- 数据权限明细
CREATE TABLE eb_data_role_detail (
  eb_circleid varchar(200),
  eb_mallid varchar(200),
  eb_role_code varchar(200)
);

-- 活动
CREATE TABLE eb_active (
  eb_activeid varchar(200),
  eb_starttime datetime,
  PRIMARY KEY (eb_activeid)
);

-- 活动报名
CREATE TABLE eb_activeapply (
  eb_activeid varchar(200),
  eb_mobile varchar(200),
  xf_vipcode varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  PRIMARY KEY (eb_activeid, eb_mobile)
);

-- 自助积分申请
CREATE TABLE eb_vipbuffetbonus (
  buffetcode varchar(200),
  eb_createby varchar(200),
  eb_create_datetime datetime,
  eb_image1 varchar(2000),
  eb_image2 varchar(2000),
  eb_image3 varchar(2000),
  eb_mallid varchar(200),
  eb_oldimage1 varchar(2000),
  eb_oldimage2 varchar(2000),
  eb_oldimage3 varchar(2000),
  eb_show varchar(200),
  eb_status varchar(200),
  xf_vipcode varchar(200),
  PRIMARY KEY (buffetcode)
);

-- 积分购买模式
CREATE TABLE eb_bonuspurchase_mode (
  eb_id varchar(200),
  eb_grade varchar(200),
  eb_effect_datetime datetime,
  eb_expiry_datetime datetime,
  eb_isdelete varchar(200) DEFAULT '0',
  eb_status varchar(200),
  eb_confirmby varchar(200),
  eb_confirmdate datetime,
  eb_unconfirby varchar(200),
  eb_unconfirdate datetime,
  eb_lastmodifyby varchar(200),
  eb_lastmodify_datetime datetime,
  PRIMARY KEY (eb_id)
);

-- named in the library's SQL
CREATE TABLE eb_brand (
  eb_brandid varchar(200),
  eb_name varchar(200),
  PRIMARY KEY (eb_brandid)
);

-- named in the library's SQL
CREATE TABLE eb_daylist (
  eb_datetime datetime,
  eb_month varchar(200),
  eb_year varchar(200)
);

-- named in the library's SQL
CREATE TABLE eb_dmtable_number (
  eb_desci varchar(200),
  eb_from decimal(18,4),
  eb_group varchar(200),
  eb_to decimal(18,4)
);

-- named in the library's SQL
CREATE TABLE eb_endofmonth (
  eb_month varchar(200),
  eb_year varchar(200)
);

-- named in the library's SQL
CREATE TABLE eb_floor (
  eb_buildingid varchar(200),
  eb_floorid varchar(200),
  PRIMARY KEY (eb_floorid)
);

-- named in the library's SQL
CREATE TABLE eb_item (
  xf_itemdesci varchar(200),
  xf_itemno varchar(200)
);

-- named in the library's SQL
CREATE TABLE eb_promo_detail (
  eb_promo_id varchar(200),
  eb_promo_desci varchar(200),
  eb_condition_exp varchar(4000),
  eb_algorithm_exp varchar(4000),
  eb_start_date datetime,
  eb_end_date datetime,
  eb_promo_type varchar(200),
  eb_seq int,
  PRIMARY KEY (eb_promo_id)
);

-- named in the library's SQL
CREATE TABLE eb_promo_param (
  eb_promo_id varchar(200)
);

-- named in the library's SQL
CREATE TABLE eb_std_option (
  eb_desc varchar(200),
  eb_id varchar(200),
  eb_root_id varchar(200),
  eb_storeid varchar(200),
  PRIMARY KEY (eb_id)
);

-- named in the library's SQL
CREATE TABLE eb_weixin_verification (
  eb_code varchar(200),
  eb_expirydate datetime,
  xf_vipcode varchar(200)
);

-- named in the library's SQL
CREATE TABLE xf_bonusaction (
  xf_action varchar(200),
  xf_action_desci varchar(200),
  PRIMARY KEY (xf_action)
);

-- named in the library's SQL
CREATE TABLE xf_vipgiftuseitem (
  xf_docno varchar(200),
  xf_itemno varchar(200),
  xf_qty decimal(18,4),
  xf_storecode varchar(200),
  xf_txdate datetime
);

-- 促销积分规则：XF_RULEMAIN 中未删除的 BR 规则（BonusRuleLogic.BonusRuleModify 写入 XF_RULEMAIN/XF_RULECOLLECTION）
CREATE VIEW xf_vipbonusrule AS SELECT xf_ruleid, eb_birthflag, eb_birthmmflag, eb_birthweekflag, eb_daynum, eb_logic, eb_week, xf_fromdate, xf_fromvipcardno, xf_grade, xf_seq, xf_sex, xf_shippingtime, xf_todate, xf_tovipcardno, eb_create_datetime, eb_type, eb_isdelete FROM xf_rulemain WHERE eb_performtype = 'BR' AND eb_isdelete = '0';

-- 促销积分规则的业态 / 店铺比例：XF_RULECOLLECTION 中 Catalog / Store 类（XF_NCODE 为业态 / 店铺编号）
CREATE VIEW xf_vipbonusrulecatalog AS SELECT xf_ruleid, xf_ncode xf_catalogcode, eb_addbonus, eb_bonusrate, xf_amount, xf_bonus FROM xf_rulecollection WHERE xf_collecttype = 'Catalog';

CREATE VIEW xf_vipbonusrulestore AS SELECT xf_ruleid, xf_ncode eb_storeid, eb_addbonus, eb_bonusrate, xf_amount, xf_bonus FROM xf_rulecollection WHERE xf_collecttype = 'Store';
